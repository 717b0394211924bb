#!/usr/bin/env bash
# Installs, builds, starts the stand-ins in stubs/ and SmartFileNDbSync under Mono, in an Xvfb
# screen when no display is set.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh

# The stand-ins the program talks to, on 127.0.0.1; they stop when the program ends.
mkdir -p .run/webservice
pids=""
trap 'kill $pids 2>/dev/null' EXIT
/usr/bin/python3 stubs/webservice/webservice.py --port 8731 --data .run/webservice \
    --account demo@example.com:demo >.run/webservice.log 2>&1 &
pids="$pids $!"
mkdir -p .run/ftp/home
/usr/bin/python3 stubs/ftp/ftpserver.py --port 2121 --passive-ports 30000-30009 \
    --user demo --password demo --home .run/ftp/home >.run/ftp/ftp.log 2>&1 &
pids="$pids $!"
/usr/bin/python3 stubs/sqlserver/sqlserver.py --port 14330 --user sa --password Stand-in1 \
    --databases sales,stock >.run/sqlserver.log 2>&1 &
pids="$pids $!"

export MONO_IOMAP=all
# The mpr.dll stand-in (stubs/mpr) accepts this one account for \\server\share folders; with
# MONO_IOMAP=all, \\localhost\share\... is the folder /localhost/share/...
export MPR_STUB_USER=demo MPR_STUB_PASSWORD=demo
mkdir -p /localhost/share
exe=EasyFileSync/bin/Release/net48/SmartFileNDbSync.exe
if [ -n "${DISPLAY:-}" ]; then
    mono "$exe"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "$exe"
fi
