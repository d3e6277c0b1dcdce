#!/usr/bin/env bash
# Installs what is missing, starts MariaDB, creates the database afresh, builds everything and
# starts the SQL Server stand-in in the background (its PID in .standin.pid). Sourced by test.sh
# and example.sh.
set -e
cd "$(dirname "${BASH_SOURCE[0]}")/.."

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v mariadbd >/dev/null || [ -x /usr/sbin/mariadbd ] || missing+=(mariadb-server)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

service mariadb start
mariadb <<'SQL'
DROP DATABASE IF EXISTS dorrevex;
CREATE DATABASE dorrevex CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'dorrevex'@'localhost' IDENTIFIED BY 'dorrevex';
CREATE USER IF NOT EXISTS 'dorrevex'@'127.0.0.1' IDENTIFIED BY 'dorrevex';
GRANT ALL ON dorrevex.* TO 'dorrevex'@'localhost';
GRANT ALL ON dorrevex.* TO 'dorrevex'@'127.0.0.1';
SQL
for f in db/schema.sql stubs/*.sql; do
    [ -f "$f" ] && mariadb dorrevex < "$f"
done

dotnet build dorreVex.sln -nologo -v q

if [ -f .standin.pid ]; then kill "$(cat .standin.pid)" 2>/dev/null || true; fi
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll > standin.log 2>&1 &
echo $! > .standin.pid
for _ in $(seq 50); do
    (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break
    sleep 0.2
done
