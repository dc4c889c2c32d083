#!/usr/bin/env bash
# Starts the device stand-ins (DeviceStub: a LORBETIA and a TALMETRA device) on loopback ports,
# joins each device's serial line to a socat pty, builds the modem-line preload library that lets
# Mono's SerialPort open such a pty, and prints the ports and paths.
#   stubs/start.sh                 runs until Ctrl-C
#   stubs/start.sh COMMAND ...     runs COMMAND with the variables below and LD_PRELOAD set, then stops
# Ports may be set beforehand: LORBETIA_GPRS_PORT, LORBETIA_USB_PORT, TALMETRA_TCP_PORT,
# TALMETRA_SERIAL_PORT, TALMETRA_CALL_IN_PORT.
set -euo pipefail
cmd=("$@")
here=$(cd "$(dirname "$0")" && pwd)
run="$here/run"
mkdir -p "$run"
gcc -shared -fPIC -o "$run/modemlines.so" "$here/modemlines.c" -ldl
dotnet build -v q -nologo "$here/DeviceStub/DeviceStub.csproj" >/dev/null

export LORBETIA_GPRS_PORT=${LORBETIA_GPRS_PORT:-47101} LORBETIA_USB_PORT=${LORBETIA_USB_PORT:-47102}
export TALMETRA_TCP_PORT=${TALMETRA_TCP_PORT:-47103} TALMETRA_SERIAL_PORT=${TALMETRA_SERIAL_PORT:-47104}
export TALMETRA_CALL_IN_PORT=${TALMETRA_CALL_IN_PORT:-47105}
export LORBETIA_USB="$run/lorbetia-usb" TALMETRA_SERIAL="$run/talmetra-serial"
export MODEMLINES="$run/modemlines.so"

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
mono "$here/DeviceStub/bin/Debug/net48/DeviceStub.exe" --log "$here/talmetra-log.json" \
    --lorbetia-gprs "$LORBETIA_GPRS_PORT" --lorbetia-usb "$LORBETIA_USB_PORT" \
    --talmetra-tcp "$TALMETRA_TCP_PORT" --talmetra-serial "$TALMETRA_SERIAL_PORT" \
    --talmetra-call-in "$TALMETRA_CALL_IN_PORT" &
pids+=($!)
for i in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$TALMETRA_SERIAL_PORT") 2>/dev/null && break
    sleep 0.2
done
kill -0 "${pids[0]}"
# A pty ends when the program closes it, so each line is made anew for the next opening.
for line in "lorbetia-usb $LORBETIA_USB_PORT" "talmetra-serial $TALMETRA_SERIAL_PORT"; do
    set -- $line
    (while true; do socat "pty,link=$run/$1,raw,echo=0" "tcp:127.0.0.1:$2"; sleep 0.2; done) &
    pids+=($!)
done
sleep 1
cat <<INFO
LORBETIA  GPRS 127.0.0.1:$LORBETIA_GPRS_PORT (device password 1234), USB serial port $LORBETIA_USB
TALMETRA  TCP 127.0.0.1:$TALMETRA_TCP_PORT (password admin), serial port $TALMETRA_SERIAL,
          calls in to port $TALMETRA_CALL_IN_PORT (serial number TM00004321, password admin)
Start the program with LD_PRELOAD=$MODEMLINES so that it can open the serial ports.
INFO
if [ ${#cmd[@]} -gt 0 ]; then
    LD_PRELOAD="$MODEMLINES" "${cmd[@]}"
else
    wait
fi
