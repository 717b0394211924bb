#!/usr/bin/env bash
# Installs, builds, starts the stand-ins the tests need and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh

export MONO_IOMAP=all
# The tests load SmartFileNDbSync.exe from their own build folder, so Mono finds the mpr.dll stand-in here.
export LD_LIBRARY_PATH="$PWD/stubs/mpr"
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
run_tests() {
    timeout -k 10 300 xvfb-run -a mono "$runner" tests/SmartFileNDbSync.Tests/bin/Release/net48/SmartFileNDbSync.Tests.dll -parallel none -noappdomain 2>&1 | tee "$out"
    rc=${PIPESTATUS[0]}
}
set +e
run_tests
# Mono's libgdiplus now and then crashes or hangs in a paint while a sync's worker thread changes
# the grid's table. When the runner dies of a signal or runs past the time limit, the tests run once
# more; a failed test (exit code 1) fails the run at once.
if [ "$rc" -ge 124 ]; then
    pkill -f "$runner" || true
    echo "The test runner ended with exit code $rc; running the tests once more."
    run_tests
fi
set -e
# The plain closing line: passed and failed counts from the runner's summary.
awk -F'[:,] *' '/Total:/ { t=$2; e=$4; f=$6; s=$8; printf "%d passed, %d failed, %d skipped\n", t-e-f-s, e+f, s }' "$out" | tail -1
rm -f "$out"
exit $rc
