#!/usr/bin/env bash
# 両プログラムをビルドし、全テストを Mono で走らせる
set -eu
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build 001_GetClientSetting/src/GetClientSetting.csproj
dotnet build tests/LogonLogoff.Tests.csproj
trap 'bash 001_GetClientSetting/site.sh stop' EXIT
bash 001_GetClientSetting/site.sh start
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/bin/Debug/net48/LogonLogoff.Tests.dll -noappdomain
