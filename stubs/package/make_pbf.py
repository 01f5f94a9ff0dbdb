#!/usr/bin/env python3
"""Stand-in for the farm-management PC software that writes a farm package (.pbf).

Zips the tables of the sample dossier (the .tsv files in D001/ beside this script) into
FPROD_DIR as <RAD>_<ID>_<yyyyMMdd>_<HHmmss>.pbf, with that same text as the zip comment,
stamped with the time it runs unless --stamp is given. --id and --name give the package
another dossier, for a second dossier on the key.

    make_pbf.py FPROD_DIR [--id D002] [--name "Ferme 2"] [--stamp 20261214_093000]
"""
import argparse, datetime, os, zipfile

here = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'D001')
parser = argparse.ArgumentParser()
parser.add_argument('fprod')
parser.add_argument('--id')
parser.add_argument('--name')
parser.add_argument('--stamp', default=datetime.datetime.now().strftime('%Y%m%d_%H%M%S'))
args = parser.parse_args()

tables = {}
for name in sorted(os.listdir(here)):
    with open(os.path.join(here, name), 'rb') as f:
        tables[name] = f.read()

header, row = tables['DOSSIER.tsv'].decode('ascii').split('\r\n')[:2]
fields = row.split('\t')
if args.id:
    fields[0] = args.id
if args.name:
    fields[1] = args.name
tables['DOSSIER.tsv'] = (header + '\r\n' + '\t'.join(fields) + '\r\n').encode('ascii')

comment = '%s_%s_%s' % (fields[5], fields[0], args.stamp)
os.makedirs(args.fprod, exist_ok=True)
path = os.path.join(args.fprod, comment + '.pbf')
with zipfile.ZipFile(path, 'w', zipfile.ZIP_DEFLATED) as z:
    for name, data in tables.items():
        z.writestr(name, data)
    z.comment = comment.encode('ascii')
print(path)
