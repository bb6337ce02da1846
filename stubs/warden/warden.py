#!/usr/bin/env python3
"""Stand-in for the cabinet's two serial boards, so TCM runs without hardware.

The Warden I/O board (/dev/WARDEN, 115200) and the cabinet light kit (/dev/jalteren, 19200) become
two pseudo-terminals linked at those paths. The Warden side speaks the protocol of
src/scripts/base/Warden.cs: it answers switch-state requests, reports switch changes, prints every
command frame in readable form and moves balls (trough, shooter, scoops); the light-kit side prints
the frames of src/Assets/Scripts/rgbMode.cs. Switch and coil names come from the game's own source.
Commands typed on stdin play the machine (type help). Python 3.11 standard library only.
"""
import argparse, heapq, itertools, json, os, re, select, signal, sys, time, tty

HERE = os.path.dirname(os.path.abspath(__file__))
REPO = os.path.normpath(os.path.join(HERE, "..", ".."))
T0 = time.monotonic()
STAMP = False


def out(line):
    if STAMP:
        line = f"[{time.monotonic() - T0:9.3f}] {line}"
    print(line, flush=True)


# ---------------------------------------------------------------- names from the game's files
def read(path):
    try:
        with open(path, encoding="utf-8-sig") as f:
            return f.read()
    except OSError:
        return ""


def switch_names(src):
    """{number: name} from SwitchConfig.initializeSwitches2024production."""
    text = read(os.path.join(src, "SwitchConfig.cs"))
    return {int(n): k for k, n in re.findall(r'createSwitch\("(\w+)",\s*\(byte\)\s*(\d+)', text)}


def coil_names(src):
    """{number: name} from coilControl.createCoils through coilMapping[wiring, i]."""
    text = read(os.path.join(src, "GameController", "mechanisms", "coilControl.cs"))
    api = read(os.path.join(src, "Assets", "App", "pinAPI.cs"))
    m = re.search(r"coilMapping\s*=\s*new\s+int\[[^\]]*\]\s*\{(.*?)\}\s*;", text, re.S)
    rows = [[int(x) for x in re.findall(r"\d+", r)] for r in re.findall(r"\{([\d,\s]+)\}", m.group(1))] if m else []
    proto = re.search(r"protoSystem\s*=\s*(\d+)", api)
    base = re.search(r"systemWhichArray\s*=\s*protoSystem\s*-\s*(\d+)", api)
    wiring = int(proto.group(1)) - int(base.group(1)) if proto and base else 1
    names = {}
    for name, idx in re.findall(r'coils\.Add\("(\w+)",\s*new coil\(\(*byte\)\s*coilMapping\[coilWiring,\s*(\d+)\]', text):
        if wiring < len(rows) and int(idx) < len(rows[wiring]):
            names[rows[wiring][int(idx)]] = name
    return names


def light_names(path):
    try:
        return {v["num"]: k for k, v in json.loads(read(path)).items()}
    except (ValueError, AttributeError, KeyError, TypeError):
        return {}


# ---------------------------------------------------------------- helpers for the printed lines
SW, COIL, LIGHT = {}, {}, {}  # number -> name; numbers without a name print bare


def labeller(table):
    return lambda n: f"{n} ({table[n]})" if n in table else str(n)


sw, coil, led = labeller(SW), labeller(COIL), labeller(LIGHT)


def c332(v):
    """RRGGGBBB byte (Warden.cs) back to an approximate r g b."""
    return f"{v & 0xC0} {(v & 0x38) << 2} {(v & 0x07) << 5}"


def pwm(ch, duty):
    if ch >= 40:
        return f"SERVO {ch - 40} " + ("off" if duty == 0 else f"pwm duty {duty}")
    if ch in (24, 25):
        return f"GI/PWM ch {ch} ({'apron' if ch == 24 else 'GI'}) duty {duty}"
    return f"COIL {coil(ch)} pwm duty {duty}"


def ov(op, base):
    return " overlay" if op != base else ""


# opcode -> (payload length, formatter); the lengths are those of the frames Warden.cs builds
WARDEN = {
    0x83: (2, lambda op, p: pwm(p[0], p[1])),
    0x84: (2, lambda op, p: f"COIL {coil(p[0])} pulse {p[1]} ms"),
    0x85: (1, lambda op, p: f"COIL {coil(p[0])} pulse"),
    0x89: (0, lambda op, p: "PWM on"),
    0x8A: (0, lambda op, p: "PWM off"),
    0x8B: (0, lambda op, p: "48V on"),
    0x8C: (0, lambda op, p: "48V off"),
    0x8E: (0, lambda op, p: "FLIPPERS disabled"),
    0x8F: (5, lambda op, p: f"COIL {coil(p[0])} config pulse {p[1]} ms pwm {p[2]} hold {p[3]} ms pwm {p[4]}"),
    0x90: (4, lambda op, p: f"FLIPPER config button {sw(p[0])} high {coil(p[1])} low {coil(p[2])} eos {sw(p[3])}"),
    0x92: (3, lambda op, p: f"AUTOACTION switch {sw(p[0])} -> coil {coil(p[1])} delay {p[2]}"),
    0x93: (0, lambda op, p: "AUTOACTION clear all"),
    0x95: (3, lambda op, p: f"COIL {coil(p[0])} pulse {p[1]} ms pwm {p[2]}"),
    0x96: (0, lambda op, p: "GET_FW_VERSION (not answered)"),
    0x97: (0, lambda op, p: "GET_HW_VERSION (not answered)"),
    0x98: (1, None),  # GET_SWITCH_STATE, printed with its reply
    0x99: (2, lambda op, p: f"SERVO {p[0] - 40 if p[0] >= 40 else p[0]} angle {p[1]}"),
    0x9A: (2, lambda op, p: f"LED chain bank {p[0]} length {p[1]}"),
    0x9B: (1, lambda op, p: f"LED all colour {c332(p[0])}"),
    0xAE: (1, lambda op, p: f"LED all colour {c332(p[0])} overlay"),
    0xA0: (3, lambda op, p: f"LED {led(p[0])} palette blink {p[1]} speed {p[2]}"),
    0xB1: (3, lambda op, p: f"LED {led(p[0])} palette blink {p[1]} speed {p[2]} overlay"),
    0xA1: (2, lambda op, p: f"SWITCH {sw(p[0])} invert {p[1]}"),
    0xA3: (2, lambda op, p: f"LED {led(p[0])} chirp {c332(p[1])}"),
    0xB3: (2, lambda op, p: f"LED {led(p[0])} chirp {c332(p[1])} overlay"),
    0xA4: (2, lambda op, p: f"LED {led(p[0])} palette chirp {p[1]}"),
    0xB2: (2, lambda op, p: f"LED {led(p[0])} palette chirp {p[1]} overlay"),
    0xA5: (2, lambda op, p: f"SWITCH {sw(p[0])} debounce {p[1]} ms"),
    0xA6: (3, lambda op, p: f"COIL {coil(p[0])} pulse {p[1] * 256 + p[2]} ms"),
    0xA8: (1, None),  # GET_COIL_CONFIG, answered from the last COIL_CONFIG
    0xAA: (1, lambda op, p: f"LED {led(p[0])} rainbow"),
    0xAC: (1, lambda op, p: f"LED {led(p[0])} rainbow overlay"),
    0xB6: (4, lambda op, p: f"LED {led(p[0])} breathe colour {p[1]} {p[2]} {p[3]} overlay"),
    0xB7: (4, lambda op, p: f"LED {led(p[0])} breathe colour {p[1]} {p[2]} {p[3]}"),
    0xB8: (3, lambda op, p: f"LED {led(p[0])} crossfade {c332(p[1])} -> {c332(p[2])}"),
    0xB9: (3, lambda op, p: f"LED {led(p[0])} crossfade {c332(p[1])} -> {c332(p[2])} overlay"),
    0xBA: (1, lambda op, p: f"COIL {coil(p[0])} pulse+hold"),
    0xBB: (1, lambda op, p: f"COIL {coil(p[0])} pulse+hold indefinitely"),
    0xBC: (1, lambda op, p: f"CAB LIGHT start {'off' if p[0] & 1 else 'on'} launch {'off' if p[0] & 2 else 'on'}"),
    0xBD: (2, lambda op, p: f"SWITCH {sw(p[0])} output {p[1]}"),
    0xBF: (3, lambda op, p: f"COIL {coil(p[0])} pulse+hold {p[1] * 256 + p[2]} ms"),
    0xC2: (4, lambda op, p: f"LED {led(p[0])} blink {c332(p[2])} x {p[1]} speed {p[3]}{ov(op, 0xC2)}"),
    0xC3: (4, lambda op, p: f"LED {led(p[0])} blink {c332(p[2])} x {p[1]} speed {p[3]}{ov(op, 0xC2)}"),
    0xC4: (3, lambda op, p: f"LED {led(p[0])} breathe {c332(p[2])} x {p[1]}{ov(op, 0xC4)}"),
    0xC5: (3, lambda op, p: f"LED {led(p[0])} breathe {c332(p[2])} x {p[1]}{ov(op, 0xC4)}"),
    0xC6: (5, lambda op, p: f"LED {led(p[0])} colour {p[2]} {p[3]} {p[4]} x {p[1]}{ov(op, 0xC6)}"),
    0xC7: (5, lambda op, p: f"LED {led(p[0])} colour {p[2]} {p[3]} {p[4]} x {p[1]}{ov(op, 0xC6)}"),
}
LED_OPS = {0x9A, 0x9B, 0xAE, 0xA0, 0xB1, 0xA3, 0xB3, 0xA4, 0xB2, 0xAA, 0xAC, 0xB6, 0xB7, 0xB8, 0xB9,
           0xC2, 0xC3, 0xC4, 0xC5, 0xC6, 0xC7, 0xBC}  # and GI/apron PWM (0x83 ch 24, 25)
POLL_OPS = {0x98, 0xA1, 0xA5}
FIRE_OPS = {0x84, 0x85, 0x95, 0xA6, 0xBA, 0xBB, 0xBF}

KIT_OBJECTS = {0x10: "topper", 0x20: "speakers", 0x30: "buttons"}
KIT_COMMANDS = {0x10: "pause", 0x11: "resume", 0x20: "killpaused", 0x21: "previous", 0xFF: "kill"}


def kit_line(f):
    """One 8-byte light-kit frame AA 55 op d1 d2 d3 d4 sum (rgbMode.rgb_send)."""
    op, d = f[2], f[3:7]
    bad = "" if (0xFF + sum(f[2:7])) & 0xFF == f[7] else " (bad checksum)"
    obj, kind = KIT_OBJECTS.get(op & 0xF0, f"object 0x{op & 0xF0:02X}"), op & 0x0F
    rgb = f"{d[1]} {d[2]} {d[3]}"
    if op == 0x0F:
        mode = "repeat" if d[0] & 0x40 else "once+hold" if d[0] & 0x80 else "once"
        text = f"show {d[0] & 0x3F} {mode} channels 0x{d[1]:02X} 0x{d[2]:02X} 0x{d[3]:02X}"
    elif op == 0x2D:
        text = "speakers clock off" if d[0] == 0xFF else f"speakers clock {d[0]} colour {rgb}"
    elif kind == 0:
        text = f"{obj} {'all' if d[0] == 0xFF else 'pixel ' + str(d[0])} colour {rgb}"
    elif kind == 1:
        text = f"{obj} fade step {d[0]} from {rgb}"
    elif kind == 2:
        text = f"{obj} fade {'repeat' if d[0] else 'once'} to {rgb}"
    elif kind == 3:
        text = f"{obj} flash speed {d[0] >> 6} frames {d[0] & 0x3F} colour {rgb}"
    elif kind == 0xE:
        text = f"{obj} command {KIT_COMMANDS.get(d[0], hex(d[0]))}"
    else:
        text = "op 0x%02X data %s" % (op, " ".join(f"{b:02X}" for b in d))
    return f"KIT {text}{bad}"


# ---------------------------------------------------------------- the machine
HELP = """commands (one per line, or several separated by ';'); <sw> = switch number or name (any case):
  close <sw> | open <sw>     close / open a switch (a ball in a scoop: close it; its coil opens it)
  tap <sw>                   close, then open 0.15 s later
  hold <sw> <seconds>        close, then open after that time
  drain                      a ball from the playfield rolls into the trough
  state                      closed switches and where the balls are
  list                       switch numbers and names
  sleep <seconds>            wait before the next command (for piped scripts)
  help | quit"""


class Machine:
    def __init__(self, args):
        self.args, self.timers, self.seq = args, [], itertools.count()
        self.num = {name.lower(): n for n, name in SW.items()}
        self.trough = [self.num.get(f"trough{i}") for i in range(1, 8)]  # trough1 (eject end) .. trough7
        self.balls = max(0, min(args.balls, 7))
        self.closed = {self.trough[i] for i in range(self.balls)} | {self.num["diverter_down"]}  # diverter rests down
        self.in_transit = self.serving = 0
        self.autoactions, self.coil_config = [], {}
        self.warden = self.kit = None
        self.wbuf, self.kbuf = bytearray(), bytearray()
        self.pending, self.resume_at = [], 0.0
        self.kickers = {"upper_PF_VUK": "back_right_VUK", "left_middle_scoop": "left_middle_scoop",
                        "rear_door_scoop": "rear_door_scoop", "left_front_scoop": "left_front_scoop"}

    # -- timers
    def after(self, delay, fn):
        heapq.heappush(self.timers, (time.monotonic() + delay, next(self.seq), fn))

    def run_timers(self):
        while self.timers and self.timers[0][0] <= time.monotonic():
            heapq.heappop(self.timers)[2]()

    # -- switches
    def name_to_num(self, word):
        if word.isdigit() and 0 <= int(word) < 96:
            return int(word)
        return self.num.get(word.lower())

    def send(self, data):
        try:
            os.write(self.warden, bytes(data))
        except (BlockingIOError, OSError) as e:
            out(f"WARN could not send {bytes(data).hex(' ')}: {e}")

    def set_switch(self, n, closed):
        if n is None or (n in self.closed) == closed:
            return
        (self.closed.add if closed else self.closed.discard)(n)
        self.send([0x3C, 0x01 if closed else 0x00, n])
        out(f"SW {sw(n)} {'closed' if closed else 'open'}")
        if closed:
            for s, c, d in self.autoactions:
                if s == n:
                    out(f"AUTOACTION switch {sw(s)} fired coil {coil(c)}")
                    self.fire(c)

    def is_closed(self, name):
        return self.num.get(name.lower()) in self.closed

    def trough_count(self):
        return sum(1 for t in self.trough if t in self.closed)

    def playfield(self):
        return max(0, self.balls - self.trough_count() - self.is_closed("shooter") - self.in_transit)

    def counts(self):
        return f"trough {self.trough_count()}, shooter {int(self.is_closed('shooter'))}, playfield {self.playfield()}"

    # -- coils move balls
    def fire(self, c, hold=0.5):
        name = COIL.get(c, "")
        if name == "diverter":  # the gate lifts while the coil holds, then drops back on its switch
            d = self.num["diverter_down"]
            self.after(0.05, lambda: self.set_switch(d, False))
            self.after(0.05 + hold, lambda: self.set_switch(d, True))
        elif name == "trough":
            self.serve()
        elif name == "autofire" and self.is_closed("shooter"):
            self.after(0.1, lambda: (self.set_switch(self.num["shooter"], False),
                                     out(f"BALL launched onto the playfield ({self.counts()})")))
        elif name in self.kickers and self.is_closed(self.kickers[name]):
            s = self.kickers[name]
            self.after(0.1, lambda: (self.set_switch(self.num[s.lower()], False),
                                     out(f"BALL ejected from {s} ({self.counts()})")))
        elif name == "drop_knock_down":
            self.after(0.05, lambda: self.set_switch(self.num.get("drop_target"), True))
        elif name == "drop_reset_up":
            self.after(0.05, lambda: self.set_switch(self.num.get("drop_target"), False))

    def serve(self):
        """trough1 -> troughjam -> shooter; the stack shifts so the top occupied slot clears."""
        if self.serving:
            return out("BALL trough kick ignored: a ball is already on its way")
        if self.trough[0] not in self.closed:
            return out("BALL trough kick: trough1 is empty, nothing moves")
        if self.is_closed("shooter"):
            return out("BALL trough kick: shooter lane occupied, nothing moves")
        top = max(i for i, t in enumerate(self.trough) if t in self.closed)
        jam, shooter = self.num["troughjam"], self.num["shooter"]
        self.serving = 1
        self.after(0.15, lambda: self.set_switch(jam, True))
        self.after(0.30, lambda: self.set_switch(jam, False))

        def shift():
            self.in_transit = 1
            self.set_switch(self.trough[top], False)
        self.after(0.45, shift)

        def arrive():
            self.in_transit = self.serving = 0
            self.set_switch(shooter, True)
            out(f"BALL in the shooter lane ({self.counts()})")
        self.after(0.60, arrive)

    def drain(self):
        if self.playfield() <= 0:
            return out(f"BALL drain refused: no ball on the playfield ({self.counts()})")
        occupied = [i for i, t in enumerate(self.trough) if t in self.closed]
        slot = occupied[-1] + 1 if occupied else 0
        if slot >= len(self.trough):
            return out("BALL drain refused: the trough is full")
        self.set_switch(self.trough[slot], True)
        out(f"BALL drained into trough{slot + 1} ({self.counts()})")

    # -- host frames
    def on_warden(self, data):
        self.wbuf += data
        while self.wbuf:
            if self.wbuf[0] != 0x3E:
                out(f"WARN stray byte 0x{self.wbuf.pop(0):02X}")
                continue
            if len(self.wbuf) < 2:
                return
            op = self.wbuf[1]
            if op not in WARDEN:
                out(f"WARN unknown opcode 0x{op:02X}, skipped")
                del self.wbuf[:2]
                continue
            size, fmt = WARDEN[op]
            if len(self.wbuf) < 2 + size:
                return
            p = list(self.wbuf[2:2 + size])
            del self.wbuf[:2 + size]
            self.on_frame(op, p, fmt)

    def on_frame(self, op, p, fmt):
        a = self.args
        if op == 0x98:
            st = int(p[0] in self.closed)
            self.send([0x3C, 0x98, p[0], st])
            if not a.quiet_polls:
                out(f"SWITCH {sw(p[0])} get state -> {st}")
            return
        if op == 0xA8:
            cfg = self.coil_config.get(p[0], [0, 0, 0, 0])
            self.send([0x3C, 0xA8, p[0]] + cfg)
            return out(f"COIL {coil(p[0])} get config -> {' '.join(map(str, cfg))}")
        if op == 0x8F:
            self.coil_config[p[0]] = p[1:5]
        elif op == 0x92:
            self.autoactions.append(tuple(p))
        elif op == 0x93:
            self.autoactions.clear()
        lamp = op in LED_OPS or (op == 0x83 and p[0] in (24, 25))
        if not ((a.quiet_leds and lamp) or (a.quiet_polls and op in POLL_OPS)):
            out(fmt(op, p))
        if op in FIRE_OPS:
            self.fire(p[0], (p[1] << 8 | p[2]) / 1000.0 if op == 0xBF else 0.5)

    def on_kit(self, data):
        self.kbuf += data
        while len(self.kbuf) >= 2:
            if self.kbuf[0] != 0xAA or self.kbuf[1] != 0x55:
                out(f"WARN kit stray byte 0x{self.kbuf.pop(0):02X}")
                continue
            if len(self.kbuf) < 8:
                return
            frame = bytes(self.kbuf[:8])
            del self.kbuf[:8]
            if not self.args.quiet_kit:
                out(kit_line(frame))

    # -- console
    def on_input(self, text):
        for line in text.splitlines():
            self.pending += [c.strip() for c in line.split(";") if c.strip()]

    def run_commands(self):
        while self.pending and time.monotonic() >= self.resume_at:
            self.command(self.pending.pop(0))

    def command(self, cmd):
        words = cmd.split()
        verb, rest = words[0].lower(), words[1:]
        try:
            if verb in ("close", "open", "tap", "hold"):
                n = self.name_to_num(rest[0])
                if n is None:
                    return out(f"?? unknown switch '{rest[0]}' (try: list)")
                if verb == "tap":
                    self.set_switch(n, True)
                    self.after(0.15, lambda: self.set_switch(n, False))
                elif verb == "hold":
                    self.set_switch(n, True)
                    self.after(float(rest[1]), lambda: self.set_switch(n, False))
                else:
                    self.set_switch(n, verb == "close")
            elif verb == "drain":
                self.drain()
            elif verb == "sleep":
                self.resume_at = time.monotonic() + float(rest[0])
            elif verb == "state":
                names = ", ".join(sw(n) for n in sorted(self.closed)) or "none"
                out(f"STATE closed: {names}")
                out(f"STATE balls {self.balls}: {self.counts()}")
            elif verb == "list":
                out("SWITCHES " + ", ".join(sw(n) for n in sorted(SW) if not SW[n].startswith("_no_switch")))
            elif verb == "help":
                out(HELP)
            elif verb in ("quit", "exit"):
                raise SystemExit(0)
            else:
                out(f"?? unknown command '{cmd}' (try: help)")
        except (IndexError, ValueError):
            out(f"?? bad arguments: '{cmd}' (try: help)")


# ---------------------------------------------------------------- pseudo-terminals and the loop
def open_link(path):
    """A raw pty whose slave is linked at path; returns (master fd, slave fd, slave name)."""
    master, slave = os.openpty()
    tty.setraw(slave)
    os.set_blocking(master, False)
    name = os.ttyname(slave)
    os.chmod(name, 0o666)
    if os.path.islink(path):
        os.remove(path)
    elif os.path.exists(path):
        sys.exit(f"warden.py: {path} exists and is not a symlink; not replacing it")
    os.symlink(name, path)
    out(f"LINK {path} -> {name}")
    return master, slave, name


def main():
    global STAMP
    ap = argparse.ArgumentParser(description=__doc__, epilog=HELP, formatter_class=argparse.RawDescriptionHelpFormatter)
    ap.add_argument("--warden", default="/dev/WARDEN", help="link path for the Warden board")
    ap.add_argument("--kit", default="/dev/jalteren", help="link path for the light kit")
    ap.add_argument("--balls", type=int, default=7, help="balls at rest in the trough (default 7)")
    ap.add_argument("--src", default=os.path.join(REPO, "src"), help="the game's source (for names)")
    ap.add_argument("--lights", default=os.path.join(REPO, "game", "code", "config", "lightconfig.json"),
                    help="lightconfig.json (for LED names)")
    ap.add_argument("--quiet-leds", action="store_true", help="do not print LED, GI and cabinet-lamp frames")
    ap.add_argument("--quiet-polls", action="store_true", help="do not print switch state/invert/debounce")
    ap.add_argument("--quiet-kit", action="store_true", help="do not print light-kit frames")
    ap.add_argument("--timestamps", action="store_true", help="prefix lines with seconds since start")
    args = ap.parse_args()
    STAMP = args.timestamps
    SW.update(switch_names(args.src))
    COIL.update(coil_names(args.src))
    LIGHT.update(light_names(args.lights))
    if "trough1" not in SW.values():  # no source: the numbers of SwitchConfig.cs
        SW.update({49: "trough1", 6: "trough2", 5: "trough3", 4: "trough4", 3: "trough5", 2: "trough6",
                   1: "trough7", 48: "troughjam", 7: "shooter"})
    if "trough" not in COIL.values():
        COIL.update({12: "trough", 9: "autofire"})

    m = Machine(args)
    links = []

    def stop(signum, frame):
        raise SystemExit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    try:
        m.warden, _ws, wname = open_link(args.warden)
        links.append((args.warden, wname))
        m.kit, _ks, kname = open_link(args.kit)
        links.append((args.kit, kname))
        out(f"READY {len(SW)} switches, {len(COIL)} coils, {len(LIGHT)} lights; {m.counts()}; type help")
        stdin = sys.stdin.fileno()
        inputs = [m.warden, m.kit, stdin]
        while True:
            m.run_commands()
            m.run_timers()
            now = time.monotonic()
            wake = [m.timers[0][0]] if m.timers else []
            if m.pending:
                wake.append(m.resume_at)
            timeout = max(0.0, min(wake) - now) if wake else 1.0
            for fd in select.select(inputs, [], [], min(timeout, 1.0))[0]:
                try:
                    data = os.read(fd, 4096)
                except (BlockingIOError, InterruptedError):
                    continue
                except OSError:
                    data = b""
                if fd == m.warden:
                    m.on_warden(data)
                elif fd == m.kit:
                    m.on_kit(data)
                elif data:
                    m.on_input(data.decode(errors="replace"))
                else:
                    inputs.remove(stdin)  # end of input: keep serving the game until killed
    finally:
        for path, name in links:
            if os.path.islink(path) and os.readlink(path) == name:
                os.remove(path)


if __name__ == "__main__":
    main()
