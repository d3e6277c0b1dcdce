#!/usr/bin/env bash
# Sets up (setup.sh), runs the example under Mono and stops the SQL Server stand-in.
set -e
cd "$(dirname "$0")/.."
source scripts/setup.sh
set +e
mono example/bin/Debug/net48/example.exe
status=$?
kill "$(cat .standin.pid)" 2>/dev/null
rm -f .standin.pid
exit $status
