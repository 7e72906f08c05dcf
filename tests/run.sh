#!/usr/bin/env bash
# Builds Baseline.sln and runs every test project in tests/: the net48 ones with xUnit's console runner under
# Mono and Xvfb, the net8.0-windows ones with dotnet test. Exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Baseline.sln
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
for project in tests/*/*.csproj; do
    name=$(basename "$project" .csproj)
    dir=$(dirname "$project")
    if grep -q '<TargetFramework>net48<' "$project"; then
        xvfb-run -a mono "$runner" "$dir/bin/Debug/net48/$name.dll" -noshadow || status=1
    else
        dotnet test "$project" --no-build || status=1
    fi
done
exit $status
