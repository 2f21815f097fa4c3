#!/bin/bash
# Builds and runs the tests under Mono in the stand-in Windows environment, on a fresh stand-in
# drive and registry in a temporary folder; starts Xvfb when there is no display. Prints
# "N passed, N failed" and exits non-zero when a test fails.
set -e
cd "$(dirname "$0")/.."
dotnet build tests/Cleaner.Tests -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export CLEANER_ROOT="$(mktemp -d)" HOME
HOME="$CLEANER_ROOT/home"
mkdir -p "$HOME"
. stubs/windows-env.sh
if [ -z "$DISPLAY" ]; then
    Xvfb :97 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    xvfb=$!
    export DISPLAY=:97
    sleep 1
fi
cd tests/Cleaner.Tests/bin/Debug/net48
# The runner runs from the tests' folder, so that the program's folder is the tests' folder.
cp "$(dirname "$runner")"/* .
set +e
mono xunit.console.exe Cleaner.Tests.dll -noappdomain -parallel none "$@" | tee "$CLEANER_ROOT/xunit.log"
status=${PIPESTATUS[0]}
[ -n "$xvfb" ] && kill "$xvfb"
total=$(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$CLEANER_ROOT/xunit.log" | tail -1)
set -- $total
echo "$(( ${1:-0} - ${3:-0} - ${4:-0} )) passed, $(( ${2:-0} + ${3:-0} )) failed"
rm -rf "$CLEANER_ROOT"
[ -n "$total" ] || { echo "The test run did not finish." >&2; exit 1; }
exit $status
