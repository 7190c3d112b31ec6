#!/usr/bin/env bash
# Stand-in for the ZigBee modem device (stubs/zigbee-modem): starts it.
#   start.sh [N]     builds the pty shim if needed, starts a socat pty pair with modem.py on the
#                    modem end, links /dev/ttyUSB<N> (default 7) to the host end (Mono's
#                    SerialPort.GetPortNames lists /dev/ttyS*, ttyUSB*, ttyACM* only) and prints
#                    the port name. Control FIFO, log and pids are in /tmp/zigbee-modem.<N>/.
#   start.sh --shim  only builds the shim and prints its path: the host process needs it in
#                    LD_PRELOAD from its start (Mono's SerialPort sets DTR/RTS through ioctls a
#                    pty refuses).
# stop.sh [N] stops it.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"

shim="$here/ptyshim.so"
if [ ! -f "$shim" ] || [ "$here/ptyshim.c" -nt "$shim" ]; then
    cc -shared -fPIC -o "$shim" "$here/ptyshim.c" -ldl
fi
if [ "${1:-}" = "--shim" ]; then
    echo "$shim"
    exit 0
fi

n="${1:-7}"
run="/tmp/zigbee-modem.$n"
port="/dev/ttyUSB$n"
"$here/stop.sh" "$n"
mkdir -p "$run"

socat -d -d "pty,raw,echo=0,link=$run/host" "pty,raw,echo=0,link=$run/modem" \
    </dev/null >/dev/null 2>"$run/socat.log" &
echo $! >"$run/pids"
for _ in $(seq 50); do
    [ -e "$run/host" ] && [ -e "$run/modem" ] && break
    sleep 0.1
done
ln -sfn "$(readlink -f "$run/host")" "$port"

mkfifo "$run/control"
python3 "$here/modem.py" --port "$run/modem" --control "$run/control" --log "$run/modem.log" \
    </dev/null >/dev/null 2>"$run/modem.err" &
echo $! >>"$run/pids"
for _ in $(seq 50); do
    grep -q "ready on" "$run/modem.log" 2>/dev/null && break
    sleep 0.1
done
grep -q "ready on" "$run/modem.log" || { cat "$run/modem.err" >&2; exit 1; }
echo "$port"
