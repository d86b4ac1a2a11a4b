#!/usr/bin/env bash
# Builds every part and runs the tests under Mono (WinForms under Xvfb). Used by .ci/run.
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Suite.slnx -nologo -v q
xvfb-run -a dotnet test tests/Suite.Tests.csproj --no-build -nologo --logger "console;verbosity=normal" "$@"
