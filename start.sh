#!/usr/bin/env bash
# Starts PostgreSQL, the TMDb stand-in on 127.0.0.1:5005 and the site on http://127.0.0.1:5000.
set -euo pipefail
cd "$(dirname "$0")"
. ./postgres.sh
dotnet build stubs/TmdbStub -v q -nologo
dotnet run --no-build --project stubs/TmdbStub --urls http://127.0.0.1:5005 &
stub=$!
trap 'kill $stub' EXIT
Tmdb__BaseUrl=http://127.0.0.1:5005/3 dotnet run --project src/MovieTracker.Web --urls http://127.0.0.1:5000
