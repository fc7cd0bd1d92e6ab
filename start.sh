#!/usr/bin/env bash
# Builds, starts the stand-in game server on 127.0.0.1, points the game at it (GENE_SERVICE_URL)
# and runs the console player on this terminal. The server stops when the player ends.
# Usage: ./start.sh [firstScene]   (commands are read from standard input; see README.md)
set -e
cd "$(dirname "$0")"
LOGS=$(mktemp -d)
dotnet build Game.sln -v q -nologo > "$LOGS/build.log" 2>&1 || { cat "$LOGS/build.log"; exit 1; }
PORT=${GENE_PORT:-50004}
mono stubs/GeneServer/bin/Debug/net48/GeneServer.exe 127.0.0.1 "$PORT" > "$LOGS/server.log" 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null; rm -rf "$LOGS"' EXIT
for i in $(seq 50); do grep -q listening "$LOGS/server.log" 2>/dev/null && break; sleep 0.2; done
export GENE_SERVICE_URL="http://127.0.0.1:$PORT/GeneWebservice.asmx"
mono stubs/UnityPlayer/bin/Debug/net48/UnityPlayer.exe "$@"
