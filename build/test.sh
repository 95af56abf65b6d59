#!/usr/bin/env bash
# Builds the product and the tests, runs the tests under Mono (Xvfb for Windows Forms) and ends with
# "N passed, N failed". Arguments go to nunit3-console; with none, 002's TestMethod1 (failing by design)
# and 042's object tests (they start the program, which needs WPF and the bank's database) are left out of the run.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/QUARATOR.Tests.csproj -v q -nologo -clp:NoSummary
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
console="$packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe"
filter=(--where "test != UnitTestProject1.UnitTest1.TestMethod1 && namespace !~ '^QUARATOR[.](Object|Core)[.]Tests'")
[ $# -gt 0 ] && filter=("$@")
cd tests/bin/Debug/net48
set +e
MONO_IOMAP=all xvfb-run -a mono "$console" QUARATOR.Tests.dll --result=TestResult.xml "${filter[@]}" > nunit.log 2>&1
rc=$?
set -e
grep -E "^\s*(Test Count|Failed|Errors?) ?:|^[0-9]+\) " nunit.log | head -100 || true
summary=$(grep -m1 "Test Count:" nunit.log || true)
if [ -z "$summary" ]; then cat nunit.log; echo "0 passed, 1 failed"; exit 1; fi
passed=$(echo "$summary" | sed -E 's/.*Passed: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
