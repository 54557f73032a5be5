#!/usr/bin/env bash
# Starts PRINOVEL with its stand-ins: PostgreSQL (seeded from stubs/seed.sql when empty),
# the SMTP stand-in on 127.0.0.1:2525, then the app on http://localhost:5080.
set -euo pipefail
cd "$(dirname "$0")"
source stubs/services.sh
start_postgres
start_smtp 2525

dotnet run --project src/PRINOVEL.csproj --urls http://localhost:5080 &
app=$!
trap 'kill $app 2>/dev/null' INT TERM
# The app creates the three databases at start; seed the users once they exist.
until curl -sf http://localhost:5080/api/Version >/dev/null; do
  kill -0 $app 2>/dev/null || exit 1
  sleep 1
done
if [ "$(su postgres -c "psql -d raldaren -qtAc 'select count(*) from \"TB_USER\"'")" = 0 ]; then
  su postgres -c "psql -q -d raldaren -f -" < stubs/seed.sql
  echo "start: seeded login admin / prinovel"
fi
echo "start: PRINOVEL at http://localhost:5080"
wait $app
