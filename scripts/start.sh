#!/usr/bin/env bash
# Installs, builds and starts SmartFileNDbSync under Mono, in an Xvfb screen when no display is set.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh

export MONO_IOMAP=all
exe=002_EasyFileSync/bin/Release/net48/SmartFileNDbSync.exe
if [ -n "${DISPLAY:-}" ]; then
    mono "$exe"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "$exe"
fi
