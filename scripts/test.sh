#!/usr/bin/env bash
# Sets up (setup.sh), runs the tests under Mono with xunit's console runner, stops the
# SQL Server stand-in and exits with the tests' status.
set -e
cd "$(dirname "$0")/.."
source scripts/setup.sh
set +e
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/dorreVex.DB.Tests.dll -parallel none "$@"
status=$?
kill "$(cat .standin.pid)" 2>/dev/null
rm -f .standin.pid
exit $status
