#!/usr/bin/env bash
# Starts the game headless on the stand-in host, with the stand-in game server beside it.
# Usage: ./start.sh [SCRIPT]   (SCRIPT: the input script, see README; without one the game runs until stopped)
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
port=${CALTEREX_PORT:-18080}
# The host's sandbox: /Application is the game's folder, /Documents and /Temp are writable folders git ignores.
mkdir -p "$root/run/Documents" "$root/run/Temp"
ln -sfn "$root/Calterex" /Application
ln -sfn "$root/run/Documents" /Documents
ln -sfn "$root/run/Temp" /Temp
dotnet build "$root/Calterex/Calterex.csproj" -nologo -v q
dotnet build "$root/stubs/GameServer/GameServer.csproj" -nologo -v q
dotnet "$root/stubs/GameServer/bin/Debug/net10.0/GameServer.dll" "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
export CALTEREX_SERVERURL="http://127.0.0.1:$port/portal/entry.php"
if [ $# -gt 0 ]; then export PSM_SCRIPT=$(realpath "$1"); fi
dotnet "$root/Calterex/bin/Debug/net10.0/Calterex.dll"
