#!/usr/bin/env bash
# Builds every project of Zenmevel.sln and runs the tests (under Mono on Linux).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The native file index engine stand-in, beside the program and the test binaries.
for out in Zenmevel/bin/Debug/net48 tests/Zenmevel.Tests/bin/Debug/net48; do
  mkdir -p "$out"
  gcc -shared -fPIC -O2 -Wall -pthread -o "$out/libzenmevel_engine.so" stubs/zenmevel_engine/zenmevel_engine.c
done
dotnet test Zenmevel.sln
