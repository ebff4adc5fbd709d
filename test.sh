#!/usr/bin/env bash
# Builds, then runs the tests one test class per test host: Mono's WinForms sends every window
# callback to the first thread that made a window in the process, and xunit runs each class on
# another pool thread, so classes that each start the program can't share one host.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build BraroVan.sln || exit 1
passed=0 failed=0 status=0
for c in $(grep -ho "public class [A-Za-z]*Tests\b" tests/BraroVan.Tests/*.cs | awk '{print $3}' | sort -u); do
  out=$(timeout 600 xvfb-run -a dotnet test tests/BraroVan.Tests/BraroVan.Tests.csproj --no-build \
        --filter "FullyQualifiedName~BraroVan.Tests.$c." 2>&1)
  rc=$?
  echo "$out" | grep -E "^\s+Failed |Error Message|Passed!|Failed!" -A2 | grep -v "^--$" || true
  p=$(echo "$out" | grep -oE "Passed: +[0-9]+" | grep -oE "[0-9]+" | tail -1)
  f=$(echo "$out" | grep -oE "Failed: +[0-9]+" | grep -oE "[0-9]+" | tail -1)
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
  if [ $rc -ne 0 ]; then status=1; echo "$c: exit $rc"; fi
done
echo "$passed passed, $failed failed"
exit $status
