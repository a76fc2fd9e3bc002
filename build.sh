#!/usr/bin/env bash
# Builds every part of the suite; "./build.sh test" also runs the tests under Mono.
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
    # the runner's totals as one closing line: "N passed, N failed"
    totals=$(awk '/Total: [0-9]+/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t = $(i+1); if ($i == "Errors:") e = $(i+1); if ($i == "Failed:") f = $(i+1); if ($i == "Skipped:") s = $(i+1) } }
         END { printf "%d passed, %d failed\n", t - f - e - s, f + e }' /tmp/xunit-$$.log)
    if [ "$rc" -ge 124 ] && grep -q "Total: [0-9]" /tmp/xunit-$$.log; then
        case "$totals" in *" 0 failed") rc=0 ;; *) rc=1 ;; esac
    fi
    rm -f /tmp/xunit-$$.log
    echo "$totals"
    exit $rc
fi
