#!/usr/bin/env bash
# Installs what the build, the tests and the program need on Debian (run as root), then builds.
set -euo pipefail
cd "$(dirname "$0")/.."

need=""
for p in mono-devel xvfb xauth python3 python3-pyftpdlib gcc; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

dotnet build SmartFileNDbSync.slnx -c Release -nologo -v q

# The mpr.dll stand-in (stubs/mpr). Mono finds libmpr.so for mpr.dll next to the program; the
# tests load it from their own build folder and find it through LD_LIBRARY_PATH=stubs/mpr.
bash stubs/mpr/build.sh
cp stubs/mpr/libmpr.so EasyFileSync/bin/Release/net48/
