#!/usr/bin/env python3
"""Builds the product and the tests, and adds every file that fails to compile to its part's list in build/exclude/,
with the first error as its reason; repeats until the build passes. Run from the project's root.
With --check it only builds and prints the files that fail, changing nothing. With --fresh it first drops
every line whose reason is a compiler error, keeping the lines written by hand (a second copy of a class)."""
import os, re, subprocess, sys

root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
ERR = re.compile(r'^(.+?)\((\d+),\d+\): error (\w+): (.*?) \[')

def build(project):
    r = subprocess.run(['dotnet', 'build', project, '-v', 'q', '-clp:NoSummary', '-nologo'],
                       cwd=root, capture_output=True, text=True)
    return r.returncode, r.stdout + r.stderr

def source_of(path):
    path = os.path.relpath(os.path.abspath(path), root)
    m = re.match(r'obj/(?:[^/]+/){2}(.+?)(?:\.g\.i|\.g)\.cs$', path)
    return m.group(1) + '.xaml' if m else path

def fresh():
    folder = os.path.join(root, 'build', 'exclude')
    for name in os.listdir(folder):
        path = os.path.join(folder, name)
        with open(path) as h:
            kept = [l for l in h if not re.search(r'#\s*(CS|MC|MSB)\d+:', l)]
        if kept:
            with open(path, 'w') as h:
                h.writelines(kept)
        else:
            os.remove(path)

def main():
    check = '--check' in sys.argv
    if '--fresh' in sys.argv:
        fresh()
    for project in ('QUARATOR.csproj', 'tests/QUARATOR.Tests.csproj'):
        if fix(project, check):
            return 1
    return 0

def fix(project, check):
    while True:
        rc, out = build(project)
        failing = {}
        for line in out.splitlines():
            m = ERR.match(line.strip())
            if m:
                f = source_of(m.group(1))
                failing.setdefault(f, f'{m.group(3)}: {m.group(4)}'[:200])
        if rc == 0:
            print(project, 'builds')
            return 0
        if not failing:
            print(out[-3000:])
            return 1
        if check:
            for f, why in sorted(failing.items()):
                print(f'{f}  # {why}')
            return 1
        parts = {}
        for f, why in failing.items():
            parts.setdefault(f.split('/')[0], []).append(f'{f}  # {why}')
        for part, lines in parts.items():
            with open(os.path.join(root, 'build', 'exclude', part + '.txt'), 'a') as h:
                h.write(''.join(l + '\n' for l in sorted(lines)))
        print(f'left out {len(failing)} more files')

sys.exit(main())
