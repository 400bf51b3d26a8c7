"""Shared state of the stand-in hoop (see hoop): a loop-mounted ext2 image as its drive, and a
state file with its mode (mass_storage, bootloader, restarting) and its hoopinfo.txt values."""
import json, os, subprocess, time

DIR = os.environ.get("HOOP_DIR", "/tmp/hoop")
MOUNT = os.environ.get("HOOP_MOUNT", "/media/PHOENIX")
IMAGE = os.path.join(DIR, "hoop.img")
STATE = os.path.join(DIR, "state.json")


def load():
    try:
        with open(STATE) as f:
            return json.load(f)
    except (OSError, ValueError):
        return None


def save(state):
    with open(STATE + ".new", "w") as f:
        json.dump(state, f)
    os.replace(STATE + ".new", STATE)


def mounted():
    return os.path.ismount(MOUNT)


def mount(state, files=()):
    """Plugs the drive in, with the given files and then hoopinfo.txt as the firmware writes it."""
    if not mounted():
        os.makedirs(MOUNT, exist_ok=True)
        subprocess.run(["mount", "-o", "loop", IMAGE, MOUNT], check=True)
    for name in files:
        with open(os.path.join(MOUNT, name), "w") as f:
            f.write("stand-in file " + name)
    write_info(state)


def unmount():
    if mounted():
        subprocess.run(["umount", "-l", MOUNT], check=True)


def write_info(state):
    with open(os.path.join(MOUNT, "hoopinfo.txt"), "w", newline="\r\n") as f:
        for key, value in state["info"].items():
            f.write("%s=%s\n" % (key, value))


def set_mode(mode):
    state = load()
    state["mode"] = mode
    save(state)
