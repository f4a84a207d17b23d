#!/usr/bin/env bash
# The README's test command: installs the ODBC driver when it is missing, starts a throwaway
# PostgreSQL and the SQL Server stand-in on loopback, runs the tests and stops both.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! odbcinst -q -d 2>/dev/null | grep -q 'PostgreSQL Unicode'; then
	apt-get update && apt-get install -y unixodbc odbc-postgresql
fi
free_port() { python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
work=$(mktemp -d)
chown postgres "$work"
dotnet build stubs/SqlServer -o "$work/sqlserver"
pg=/usr/lib/postgresql/15/bin
pg_port=$(free_port)
runuser -u postgres -- "$pg/initdb" -A trust -U postgres -D "$work/pg" >/dev/null
runuser -u postgres -- "$pg/pg_ctl" -D "$work/pg" -l "$work/pg.log" -w \
	-o "-h 127.0.0.1 -p $pg_port -k $work" start >/dev/null
sql_port=$(free_port)
dotnet "$work/sqlserver/SqlServer.dll" "$sql_port" "$work/sqlserver.db" &
sql_pid=$!
trap 'kill $sql_pid; runuser -u postgres -- "$pg/pg_ctl" -D "$work/pg" -m fast -w stop >/dev/null; rm -rf "$work"' EXIT
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$sql_port") 2>/dev/null && break; sleep 0.2; done
export DBUTILITY_SQL="Data Source=127.0.0.1,$sql_port;User ID=sa;Password=x;Encrypt=false"
export DBUTILITY_ODBC="Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=$pg_port;Database=postgres;Uid=postgres"
dotnet test tests
