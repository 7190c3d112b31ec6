#!/usr/bin/env bash
# Stand-in for the ZigBee modem device (stubs/zigbee-modem): stops what start.sh [N] started
# (by the pids it recorded) and removes /dev/ttyUSB<N> and /tmp/zigbee-modem.<N>/.
set -uo pipefail
n="${1:-7}"
run="/tmp/zigbee-modem.$n"
if [ -f "$run/pids" ]; then
    while read -r pid; do
        kill "$pid" 2>/dev/null
    done <"$run/pids"
fi
[ -L "/dev/ttyUSB$n" ] && rm -f "/dev/ttyUSB$n"
rm -rf "$run"
exit 0
