#!/usr/bin/python3 -S
"""Stand-in for Windows' format.com on the stand-in hoop's drive (see hoop): a quick format
removes its files and gives it the label.

  format.com DRIVE /FS:FAT /V:LABEL /Q /Y
"""
import os, shutil, subprocess, sys
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
import hooplib

drive = sys.argv[1] if len(sys.argv) > 1 else ""
if os.path.realpath(drive) != os.path.realpath(hooplib.MOUNT) or not hooplib.mounted():
    print("Invalid drive specification.", file=sys.stderr)
    sys.exit(1)
for name in os.listdir(drive):
    path = os.path.join(drive, name)
    if os.path.isdir(path) and name != "lost+found":
        shutil.rmtree(path)
    elif not os.path.isdir(path):
        os.remove(path)
label = [a[3:] for a in sys.argv[2:] if a.upper().startswith("/V:")]
if label:
    source = subprocess.run(["findmnt", "-n", "-o", "SOURCE", hooplib.MOUNT], capture_output=True, text=True).stdout.strip()
    subprocess.run(["e2label", source, label[0]], check=True)
print("Format complete.")
