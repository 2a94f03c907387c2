#!/usr/bin/env python3
"""Stand-in for the promo web server that URLController downloads from.

Serves the files under files/ by their path, whatever host the request names, on loopback. The
game reaches it as its HTTP proxy (HTTP_PROXY), so URLController's URLs stay as they are.
Usage: server.py [port]   (8790 by default)
"""
import http.server
import os
import sys
import urllib.parse

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "files")


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=ROOT, **kwargs)

    def translate_path(self, path):
        # A proxy request names the whole URL; only its path picks the file.
        return super().translate_path(urllib.parse.urlsplit(path).path)

    def log_message(self, *args):
        pass


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8790
http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
