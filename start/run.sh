#!/usr/bin/env bash
# Starts the server stand-in (once; it keeps running for later starts) and the program.
# Usage: bash start/run.sh [game seconds, 0 = until it quits] [e-mail password]
set -e
cd "$(dirname "$0")/.."
bash stubs/GameServer/map-hosts.sh
dotnet build start/Start.csproj -nologo -v q >/dev/null
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null; then
	nohup dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll >/tmp/game-server.log 2>&1 &
	sleep 2
fi
dotnet start/bin/Debug/net10.0/Start.dll "$@"
