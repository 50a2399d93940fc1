#!/usr/bin/env bash
# Runs the tests against the local PostgreSQL; the tests start the TMDb stand-in themselves.
set -euo pipefail
cd "$(dirname "$0")"
. ./postgres.sh
dotnet test MovieTracker.sln
