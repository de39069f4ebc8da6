#!/usr/bin/env bash
# The start: builds, packs the stand-in game into out/, serves its newer version on a local port
# with the stand-in update server, and runs the example host with ROOT_CVM pointing at it, as a
# new install each time.
set -e
cd "$(dirname "$0")"
port=${PORT:-8123}
dotnet build Shell.sln
rm -rf out
dotnet stubs/Server/bin/Debug/net10.0/Server.dll out "$port" &
server=$!
trap 'kill $server' EXIT
until curl -s "http://127.0.0.1:$port/route" > /dev/null; do sleep 0.2; done
ROOT_CVM="http://127.0.0.1:$port/route" dotnet example/bin/Debug/net10.0/Example.dll out/apk out/save
