#!/usr/bin/env bash
# Builds the solution, starts the SQL Server stand-in on 127.0.0.1:14330 with a fresh data folder,
# runs every test under Mono, and stops the stand-in. Exits with the test runner's code.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build PelbeRenScale.sln -nodeReuse:false
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "$data" \
  --init ScalePos=DrabeDex/src/DrabeDex/Schema.sql > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$data"' EXIT
for i in $(seq 1 60); do grep -q listening "$data/server.log" && break; sleep 0.5; done
grep -q listening "$data/server.log" || { cat "$data/server.log"; exit 1; }
mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Debug/net48/Tests.dll -noshadow -parallel none "$@"
