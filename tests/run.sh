#!/usr/bin/env bash
# Builds everything and runs all tests; the last line reads "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow | tee /tmp/xunit.out
status=$?
python3 -c "
import re,sys
m=re.findall(r'Total: (\d+), Errors: (\d+), Failed: (\d+), Skipped: (\d+)', open('/tmp/xunit.out').read())
t,e,f,s=map(int,m[-1]) if m else (0,1,0,0)
print(f'{t-f-s} passed, {f+e} failed')"
exit $status
