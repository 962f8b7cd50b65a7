#!/usr/bin/env bash
# Builds JalbeVel and runs every test against a fresh local prosody, stopped again at the end.
set -e
cd "$(dirname "$0")"
bash prosody/start.sh
export PROSODY_DIR="$PWD/.prosody"
trap 'kill "$(cat .prosody/prosody.pid)"' EXIT
xvfb-run -a dotnet test tests/Tests.csproj
