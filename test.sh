#!/usr/bin/env bash
# Builds PRINOVEL and runs every test, on the local PostgreSQL and the SMTP stand-in.
set -euo pipefail
cd "$(dirname "$0")"
source stubs/services.sh
start_postgres
start_smtp 2525
dotnet test tests/PRINOVEL.Tests/PRINOVEL.Tests.csproj --logger "console;verbosity=normal" "$@"
