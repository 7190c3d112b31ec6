#!/usr/bin/env python3
"""Stand-in for the ZigBee modem device (stubs/zigbee-modem).

Sits on the modem end of a socat pty pair and answers the AT commands the host sends
(CZigBeeAdapter, CModemAdapter, bravobexComPortRoutinsExecutor) from what it receives:
a Telegesis-like identity, S-registers behind the register password, a PAN that AT+EN
creates and AT+DASSL leaves, and AT+UCAST sends answered with SEQ/OK then ACK (a joined
node) or NACK. Lines go out as "\\r\\n<line>\\r\\n", the way the adapter's markers expect.

A control FIFO takes one command a line, standing in for the devices around the modem:
  join <EUI64> <UID> <serial> <group> <type> <code> [opcode]
      a device joins the PAN (NEWNODE) and sends its authorization request (opcode 01 by
      default) the way MELRILIOHardwareMessageDecoder reads it: opcode, flags 00, UID and
      serial low byte first, group, type, code, CRC16/MODBUS of the hex bytes low byte first.
  send <EUI64> <hex>     the device sends <hex> (opcode, flags, payload) with its CRC added
  power off | power on   the modem stops / starts answering (a silent modem)
Everything received and sent is appended to the log file, one line each.
"""
import argparse
import os
import select
import sys
import time

IDENTITY = ("Telegesis ETRX357", "R309C")
FACTORY_PASSWORD = "password"


def crc16(hex_text):
    """CRC16/MODBUS (poly 0xA001, init 0xFFFF) over the bytes of a hex string, as 4 hex digits."""
    crc = 0xFFFF
    for b in bytes.fromhex(hex_text):
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return "%04X" % crc


def rotate(hex_text):
    """Byte order reversed: the device sends numbers low byte first."""
    return "".join(hex_text[i:i + 2] for i in range(len(hex_text) - 2, -1, -2))


def device_message(body):
    return body.upper() + rotate(crc16(body))


def authorization_body(uid, serial, group, dtype, code, opcode="01"):
    return (opcode + "00" + rotate(uid.upper()) + rotate("%04X" % int(serial))
            + "%02X" % int(group) + "%02X" % int(dtype) + "%02X" % int(code))


class Modem:
    def __init__(self, fd, log, eui):
        self.fd = fd
        self.log = log
        self.eui = eui.upper()
        self.registers = {"0C": FACTORY_PASSWORD, "00": "FFFF"}
        self.pan = None
        self.nodes = {}
        self.seq = 0
        self.powered = True
        self.line = b""
        self.later = []

    def note(self, text):
        self.log.write("%.3f %s\n" % (time.time(), text))
        self.log.flush()

    def write(self, text):
        self.note("-> " + text.replace("\r", "\\r").replace("\n", "\\n"))
        os.write(self.fd, text.encode("ascii"))

    def lines(self, *lines):
        self.write("".join("\r\n%s\r\n" % l for l in lines))

    def error(self, code):
        self.lines("ERROR:%02X" % code)

    def feed(self, data):
        for c in data:
            if not self.powered:
                continue
            if c == 0x0A:
                continue
            if c != 0x0D:
                self.line += bytes([c])
                continue
            command = self.line.decode("ascii", "replace").strip()
            self.line = b""
            self.note("<- " + command)
            self.write(command + "\r")
            if command:
                self.command(command)

    def command(self, cmd):
        up = cmd.upper()
        if not up.startswith("AT"):
            self.error(0x02)
        elif up == "AT":
            self.lines("OK")
        elif up == "ATI":
            self.write("\r\n" + "\r\n".join(IDENTITY + (self.eui,)) + "\r\n")
            self.lines("OK")
        elif up == "ATZ":
            self.lines("OK")
        elif up.startswith("ATS"):
            self.register(cmd[3:])
        elif up == "AT+EN":
            self.establish()
        elif up == "AT+DASSL":
            self.leave()
        elif up.startswith("AT+UCAST:"):
            self.unicast(cmd[len("AT+UCAST:"):])
        else:
            self.error(0x02)

    def register(self, text):
        if text.endswith("?"):
            reg = text[:-1].upper()
            if len(reg) != 2 or reg == "0C":
                self.error(0x04)
                return
            self.lines(self.registers.get(reg, "0000"), "OK")
            return
        reg, _, rest = text.partition("=")
        reg = reg.upper()
        value, colon, password = rest.partition(":")
        if len(reg) != 2:
            self.error(0x04)
        elif colon and password != self.registers["0C"]:
            self.error(0x05)
        else:
            self.registers[reg] = value
            self.lines("OK")

    def channel(self):
        mask = int(self.registers.get("00", "FFFF"), 16) or 0xFFFF
        return next(11 + n for n in range(16) if mask >> n & 1)

    def establish(self):
        if self.pan:
            self.error(0x28)
            return
        self.pan = ("%02d" % self.channel(), self.eui[-4:], self.eui)
        self.lines("JPAN:%s,%s,%s" % self.pan, "OK")

    def leave(self):
        if not self.pan:
            self.error(0x0F)
            return
        self.pan = None
        self.nodes.clear()
        self.lines("OK")
        self.later.append((time.time() + 0.1, ["LeftPAN"]))

    def unicast(self, text):
        address, _, data = text.partition(",")
        if not self.pan:
            self.error(0x0F)
            return
        self.seq = (self.seq + 1) % 256
        self.lines("SEQ:%02X" % self.seq, "OK")
        known = address.upper() in self.nodes or address.upper() in self.nodes.values()
        self.later.append((time.time() + 0.05, ["%s:%02X" % ("ACK" if known else "NACK", self.seq)]))

    def control(self, line):
        words = line.split()
        self.note("control " + line)
        if not words:
            return
        if words[:2] == ["power", "off"]:
            self.powered = False
        elif words[:2] == ["power", "on"]:
            self.powered = True
        elif words[0] == "join" and len(words) >= 7 and self.pan and self.powered:
            eui = words[1].upper()
            node = self.nodes.setdefault(eui, "%04X" % (0x1000 + len(self.nodes) + 1))
            self.lines("NEWNODE:%s,%s,0000" % (node, eui))
            self.receive(eui, authorization_body(*words[2:8]))
        elif words[0] == "send" and len(words) == 3 and self.pan and self.powered:
            self.receive(words[1].upper(), words[2])

    def receive(self, eui, body):
        message = device_message(body)
        self.lines("UCAST:%s,%02X=%s" % (eui, len(message), message))

    def tick(self):
        now = time.time()
        due = [item for item in self.later if item[0] <= now]
        self.later = [item for item in self.later if item[0] > now]
        for _, lines in due:
            if self.powered:
                self.lines(*lines)


def main():
    parser = argparse.ArgumentParser(description="ZigBee modem stand-in")
    parser.add_argument("--port", required=True, help="modem end of the pty pair")
    parser.add_argument("--control", required=True, help="control FIFO")
    parser.add_argument("--log", required=True)
    parser.add_argument("--eui", default="000D6F0000A1B2C3")
    args = parser.parse_args()

    fd = os.open(args.port, os.O_RDWR | os.O_NOCTTY)
    if not os.path.exists(args.control):
        os.mkfifo(args.control)
    # Opened read-write so the FIFO never reports end of file between writers.
    control = os.open(args.control, os.O_RDWR | os.O_NONBLOCK)
    pending = b""
    with open(args.log, "a") as log:
        modem = Modem(fd, log, args.eui)
        modem.note("ready on " + args.port)
        while True:
            ready, _, _ = select.select([fd, control], [], [], 0.02)
            if control in ready:
                pending += os.read(control, 4096)
                while b"\n" in pending:
                    line, pending = pending.split(b"\n", 1)
                    modem.control(line.decode("ascii", "replace").strip())
            if fd in ready:
                try:
                    data = os.read(fd, 4096)
                except OSError:
                    data = b""
                if data:
                    modem.feed(data)
                else:
                    time.sleep(0.05)
            modem.tick()


if __name__ == "__main__":
    sys.exit(main())
