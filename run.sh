#!/usr/bin/env bash
# Starts the SQL Server stand-in (stubs/SqlServer) with the schema on this machine, runs the tests
# (./run.sh test) or the example (./run.sh example), then stops the stand-in it started.
set -eu
cd "$(dirname "$0")"
PORT=14330
dotnet build stubs/SqlServer -nologo -v q
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll $PORT src/Web/Router/Providers/Router.sql &
server=$!
trap 'kill $server' EXIT
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.2; done
case "${1:-test}" in
  test) dotnet test tests ;;
  example) dotnet build example -nologo -v q && mono example/bin/Debug/net48/Example.exe ;;
esac
