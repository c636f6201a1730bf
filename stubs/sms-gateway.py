#!/usr/bin/env python3
"""Stand-in for the SMS gateway that DallefenEmail.SendDetailsSMS calls (POST .../api/v2/SendSMS, form fields).

Usage: sms-gateway.py HOST:PORT LOGFILE
Records every message it is sent as one line "number<TAB>text" in LOGFILE and answers as a gateway does.
"""
import itertools, json, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse, parse_qs

host, port = sys.argv[1].rsplit(":", 1)
logfile = sys.argv[2]
message_ids = itertools.count(1)


class Gateway(BaseHTTPRequestHandler):
    def do_POST(self):
        url = urlparse(self.path)
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        numbers = form.get("MobileNumbers", [""])[0]
        text = form.get("Message", [""])[0]
        if url.path != "/api/v2/SendSMS" or not numbers or not text:
            status, reply = 400, {"ErrorCode": 1, "ErrorDescription": "MobileNumbers and Message are required", "Data": None}
        else:
            with open(logfile, "a", encoding="utf-8") as log:
                for number in numbers.split(","):
                    log.write(number + "\t" + text.replace("\n", " ") + "\n")
            data = [{"MobileNumber": n, "MessageId": str(next(message_ids))} for n in numbers.split(",")]
            status, reply = 200, {"ErrorCode": 0, "ErrorDescription": "Success", "Data": data}
        body = json.dumps(reply).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer((host, int(port)), Gateway).serve_forever()
