#!/bin/sh
# Loads the gateway and customer-system schemas and the sample data into database apg on 127.0.0.1:5432.
# Idempotent: starts PostgreSQL and creates role and database when missing. With --if-needed it loads only
# when the gateway tables are absent. Run as root (or as a user that can run commands as postgres).
set -e
cd "$(dirname "$0")/.."

if ! pg_lsclusters -h 2>/dev/null | grep -q online; then
  pg_ctlcluster 15 main start
fi

as_postgres() {
  if [ "$(id -un)" = postgres ]; then sh -c "$1"
  elif command -v runuser >/dev/null 2>&1; then runuser -u postgres -- sh -c "$1"
  else su postgres -c "$1"; fi
}

as_postgres "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'apg'\" | grep -q 1 || psql -qc \"CREATE ROLE apg LOGIN SUPERUSER PASSWORD 'apg'\""
as_postgres "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'apg'\" | grep -q 1 || createdb -O apg apg"

export PGPASSWORD=apg
PSQL="psql -h 127.0.0.1 -p 5432 -U apg -d apg -q -v ON_ERROR_STOP=1"

if [ "$1" = "--if-needed" ] && [ "$($PSQL -tAc "SELECT to_regclass('public.pay006') IS NOT NULL")" = t ]; then
  exit 0
fi

for f in db/gateway.sql db/cis.sql stubs/sample-gateway.sql stubs/sample-cis.sql; do
  if [ -f "$f" ]; then
    PGOPTIONS='--client-min-messages=warning' $PSQL -f "$f"
    echo "loaded $f"
  fi
done
