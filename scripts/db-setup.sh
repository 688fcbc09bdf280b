#!/usr/bin/env bash
# Makes the PostgreSQL server that the example and the tests use ready on this machine (Debian):
# installs it where it is missing, starts every cluster that is down, and sets the password that
# the default connection string uses.
set -euo pipefail
command -v pg_lsclusters >/dev/null || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql; }
pg_lsclusters -h | while read -r version cluster _ status _; do
  [ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
done
runuser -u postgres -- psql -qc "ALTER USER postgres PASSWORD 'postgres'"
