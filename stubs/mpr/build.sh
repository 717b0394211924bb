#!/bin/sh
# Builds the mpr.dll stand-in (see mpr.c) as stubs/mpr/libmpr.so.
# The .so is a build output and is not tracked.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -Wall -Wextra -o libmpr.so mpr.c -lpthread
