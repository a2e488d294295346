#!/usr/bin/env bash
# Builds every project of Zenmevel.sln and runs the tests (under Mono on Linux).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet test Zenmevel.sln
