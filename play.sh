#!/usr/bin/env bash
# Starts the content server stand-in and the game together, pointed at each other.
# Usage: ./play.sh [commands file]   (port: CONTENT_PORT, default 8765)
set -euo pipefail
cd "$(dirname "$0")"
PORT=${CONTENT_PORT:-8765}
dotnet build Game.sln -v q -nologo >&2
dotnet stubs/ContentServer/bin/Debug/net10.0/ContentServer.dll --port "$PORT" 2>/dev/null &
SERVER=$!
trap 'kill $SERVER' EXIT
sleep 1
export PACKAGE_SERVER="http://127.0.0.1:$PORT/packages/api/1.0/babel/"
export FLASHCARD_SERVER="http://127.0.0.1:$PORT/flashcards/"
dotnet host/bin/Debug/net10.0/Host.dll "$@"
