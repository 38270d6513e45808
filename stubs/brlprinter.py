#!/usr/bin/env python3
"""Stand-in for the braille embosser (ESA 721, ESA 300/300c/300x2/300x2a, ESA 919,
ESA 2000L, TEN 100) that 001_CBrlPrinter drives over a serial port.

CBrlPrint_Base opens the port "COM" + n; on Linux .NET opens that name relative to
the working folder. This makes a pseudo-terminal, links FOLDER/COMn to it, writes
every byte the driver sends to OUTFILE as it comes, and ends by itself after
SECONDS (removing the link). It answers nothing (no XON/XOFF), as a ready printer.

usage: brlprinter.py FOLDER N OUTFILE SECONDS
Prints "ready" on stdout once the link is made.
"""
import os
import select
import sys
import time
import tty


def main():
    if len(sys.argv) != 5:
        sys.exit(__doc__)
    folder, port, outfile, seconds = sys.argv[1], int(sys.argv[2]), sys.argv[3], float(sys.argv[4])
    master, slave = os.openpty()
    tty.setraw(slave)
    link = os.path.join(folder, "COM%d" % port)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    end = time.monotonic() + seconds
    try:
        with open(outfile, "wb") as out:
            print("ready", flush=True)
            while True:
                left = end - time.monotonic()
                if left <= 0:
                    break
                r, _, _ = select.select([master], [], [], min(left, 0.05))
                if r:
                    data = os.read(master, 4096)
                    out.write(data)
                    out.flush()
    finally:
        if os.path.islink(link):
            os.remove(link)
        os.close(slave)
        os.close(master)


if __name__ == "__main__":
    main()
