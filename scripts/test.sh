#!/usr/bin/env bash
# Sets up (setup.sh), runs the tests under Mono with xunit's console runner, stops the
# SQL Server stand-in and exits with the tests' status.
set -e
cd "$(dirname "$0")/.."
source scripts/setup.sh
set +e
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/dorreVex.DB.Tests.dll -parallel none "$@" | tee test-output.log
status=${PIPESTATUS[0]}
# The closing line in the plain form: N passed, N failed.
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' test-output.log |
    awk '{ print $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed" }'
rm -f test-output.log
kill "$(cat .standin.pid)" 2>/dev/null
rm -f .standin.pid
exit $status
