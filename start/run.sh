#!/bin/bash
# Starts the game server stand-in on 127.0.0.1 and then the game against it; stops the server when the game ends.
# Settings: TALLAZA_SERVER_PORT (18080), TALLAZA_DATA_DIR (./data: the phone's storage), TALLAZA_SERVER_DATA
# (./server-data: the server's player saves), TALLAZA_AES_KEY (shared by both). Arguments go to the game
# (--fast, --frames N or --seconds S; by default it runs until the game state is Playing, then takes the player's
# actions from standard input: see the README).
set -e
cd "$(dirname "$0")/.."
export TALLAZA_SERVER_PORT="${TALLAZA_SERVER_PORT:-18080}"
dotnet build stubs/GameServer/GameServer.csproj -nologo -v:q -clp:NoSummary
dotnet build start/Start.csproj -nologo -v:q -clp:NoSummary
log=$(mktemp)
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll > >(tee "$log") &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT INT TERM
# The server's line says when it listens: a connection made while its listener starts would end it.
for i in $(seq 1 100); do grep -q "listening" "$log" && break; sleep 0.1; done
dotnet start/bin/Debug/net10.0/TallaZa.Start.dll "$@"
