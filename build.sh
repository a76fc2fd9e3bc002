#!/usr/bin/env bash
# Builds every part of the suite; "./build.sh test" also runs the tests (under Mono, and those of 005 on .NET).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Infralution.sln -v q -nologo
if [ "${1:-}" = "test" ]; then
    out=tests/bin/Debug/net48
    set +e
    # Mono now and then hangs on shutting down after the runner has finished: the time limit ends
    # it, and the totals printed before decide
    timeout -k 10 1200 mono "$out/xunit.console.exe" "$out/Infralution.Tests.dll" -noshadow -parallel none | tee /tmp/xunit-$$.log
    rc=${PIPESTATUS[0]}
    set -e
    # the runner's totals
    read -r passed failed < <(awk '/Total: [0-9]+/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t = $(i+1); if ($i == "Errors:") e = $(i+1); if ($i == "Failed:") f = $(i+1); if ($i == "Skipped:") s = $(i+1) } }
         END { printf "%d %d\n", t - f - e - s, f + e }' /tmp/xunit-$$.log)
    if [ "$rc" -ge 124 ] && grep -q "Total: [0-9]" /tmp/xunit-$$.log; then
        rc=$(( failed > 0 ))
    fi
    # the tests of the UWP library (005) run on .NET; a run that gives no totals counts as one failure
    timeout -k 10 1200 dotnet test tests/UWP/UWPTests.csproj --no-build --nologo | tee /tmp/dotnet-test-$$.log
    uwprc=${PIPESTATUS[0]}
    read -r uwppassed uwpfailed < <(sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 \1/p' /tmp/dotnet-test-$$.log | tail -1)
    if [ -z "${uwppassed:-}" ]; then uwppassed=0; uwpfailed=1; fi
    if [ "$uwprc" -ne 0 ]; then rc=1; fi
    rm -f /tmp/xunit-$$.log /tmp/dotnet-test-$$.log
    # the closing line of all the tests: "N passed, N failed"
    echo "$((passed + uwppassed)) passed, $((failed + uwpfailed)) failed"
    exit $rc
fi
