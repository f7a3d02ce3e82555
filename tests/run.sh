#!/bin/sh
# Runs the test assembly under a private D-Bus session bus and a temporary
# XDG_DATA_HOME; the last line printed is "N passed, N failed".
cd "$(dirname "$0")/.." || exit 2
work=$(mktemp -d)
trap 'kill $bus_pid 2>/dev/null; [ -n "$KEEP" ] || rm -rf "$work"' EXIT
eval $(dbus-daemon --session --fork --print-address=1 --print-pid=1 | {
	read address; read pid; echo "DBUS_SESSION_BUS_ADDRESS='$address' bus_pid=$pid"; })
export DBUS_SESSION_BUS_ADDRESS
export DBUS_SYSTEM_BUS_ADDRESS="$DBUS_SESSION_BUS_ADDRESS"
export XDG_DATA_HOME="$work/data"
export DICE_TEST_WORK="$work"
nunit-console $NUNIT_ARGS -nologo -labels -result="$work/result.xml" build/dice-tests.dll
status=$?
total=$(grep -o '<test-results [^>]*' "$work/result.xml" | sed -n 's/.* total="\([0-9]*\)".*/\1/p')
failures=$(grep -o '<test-results [^>]*' "$work/result.xml" | sed -n 's/.* failures="\([0-9]*\)".*/\1/p')
errors=$(grep -o '<test-results [^>]*' "$work/result.xml" | sed -n 's/.* errors="\([0-9]*\)".*/\1/p')
failed=$((${failures:-0} + ${errors:-0}))
echo "$((${total:-0} - failed)) passed, $failed failed"
[ "$status" = 0 ] && [ "${total:-0}" -gt 0 ]
