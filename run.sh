#!/usr/bin/env bash
# Starts the game: builds it, starts the server stand-in (stubs/server) in the background on a free
# local port, runs the host example with the proxy setting pointing at that server, and stops the
# server at the end.
#   ./run.sh [Scene]                     the first scene (default Splash)
#   GAME_DATA_DIR=dir ./run.sh           a separate data folder (a second player on this machine)
#   SERVER_CLIENT_VERSION=V ./run.sh     a server started for another client version
#   SERVER_PORT=N ./run.sh               use the server already listening on 127.0.0.1:N
set -e
cd "$(dirname "$0")"

dotnet build example/Example.csproj -nologo -v quiet
if [ -z "$SERVER_PORT" ]; then
	dotnet build stubs/server/Server.csproj -nologo -v quiet
	LOG=$(mktemp)
	SERVER_DLL=stubs/server/bin/Debug/net10.0/Server.dll
	[ -n "$BUILD_TAG" ] && SERVER_DLL=/tmp/build_$BUILD_TAG/bin/Server/Debug/net10.0/Server.dll
	dotnet "$SERVER_DLL" 0 ${SERVER_CLIENT_VERSION:+"$SERVER_CLIENT_VERSION"} > "$LOG" 2>&1 &
	SERVER_PID=$!
	trap 'kill $SERVER_PID 2>/dev/null; rm -f "$LOG"' EXIT
	for i in $(seq 1 100); do
		SERVER_PORT=$(sed -n 's/.*listening on 127\.0\.0\.1:\([0-9]*\).*/\1/p' "$LOG")
		[ -n "$SERVER_PORT" ] && break
		sleep 0.1
	done
	echo "Server stand-in on 127.0.0.1:$SERVER_PORT (log: $LOG)" >&2
fi

http_proxy=http://127.0.0.1:$SERVER_PORT no_proxy=127.0.0.1,localhost \
	dotnet run --no-build --project example -- "$@"
