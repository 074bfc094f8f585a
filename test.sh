#!/usr/bin/env bash
# Builds the plug-in, the stand-ins and the tests, and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet test CALLAREL.slnx "$@"
