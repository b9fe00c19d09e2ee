#!/usr/bin/env python3
"""Stand-in for the remote login service of StudyDaYuWen, which can't be had here.

It really checks what it is sent against its own small data below.
Start: python3 stubs/login_service.py 8090   (listens on 127.0.0.1; App.config's ServiceUrl points here)
  POST /login  {"Phone", "Psw", "Sub_Id"}: 200 with {"Status": "1", "Data": {...}}, or {"Status": "0", "Msg"} for a wrong
               password; a refusal (unknown project or account, password that must be changed: 1007) is a 4xx
               with {"Status": "0", "Msg", "Error_Code"}
  GET  /phone?sub_id=ID: the project's phone number
  GET  /oss/<file>: a library's images (blank placeholders), under the Oss_Url of a login
"""
import json
import struct
import sys
import uuid
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

SUBJECT = {"ID": "1", "Lib_Arr": [{"Img_Arr": ["lib/1/1.png", "lib/1/2.png"]}]}
EMPTY_SUBJECT = {"ID": "2", "Lib_Arr": []}
PROJECTS = {"1001": {"Sub_Tel": "400-820-1001"}}
ACCOUNTS = {  # 账号: (密码, 科目, 是否须改密码)
    "13800000001": ("123456", [SUBJECT, EMPTY_SUBJECT], False),
    "13800000002": ("123456", [SUBJECT], True),
    "13800000003": ("123456", [], False),
    "13800000004": ("123456", [EMPTY_SUBJECT, SUBJECT], False),
}
IMAGES = {img for subject in [SUBJECT, EMPTY_SUBJECT] for lib in subject["Lib_Arr"] for img in lib["Img_Arr"]}


def blank_png(size):
    """A blank size x size PNG: the libraries' art isn't to be had here."""
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    rows = (b"\0" + b"\0" * 4 * size) * size
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


class Handler(BaseHTTPRequestHandler):
    def reply(self, code, body, kind="application/json; charset=utf-8"):
        data = body if isinstance(body, bytes) else json.dumps(body, ensure_ascii=False).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def refuse(self, code, msg, error_code):
        self.reply(code, {"Status": "0", "Msg": msg, "Error_Code": error_code})

    def do_POST(self):
        if self.path != "/login":
            return self.refuse(404, "接口不存在", "1000")
        try:
            form = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8"))
            phone, psw, sub_id = form["Phone"], form["Psw"], form["Sub_Id"]
        except (ValueError, KeyError, TypeError):
            return self.refuse(400, "请求格式错误", "1001")
        if sub_id not in PROJECTS:
            return self.refuse(400, "项目不存在", "1002")
        if phone not in ACCOUNTS:
            return self.refuse(401, "账号不存在", "1003")
        password, subjects, must_change = ACCOUNTS[phone]
        if psw != password:
            return self.reply(200, {"Status": "0", "Msg": "密码错误"})
        if must_change:
            return self.refuse(403, "密码已过期,请联系客服修改密码", "1007")
        oss_url = "http://%s/oss/" % self.headers["Host"]
        self.reply(200, {"Status": "1", "Msg": "登录成功", "Data": {
            "Token": uuid.uuid4().hex, "QrCodeUrl": oss_url + "qr/" + phone + ".png",
            "SubInfo": {"Oss_Url": oss_url, "Sub_Info": subjects}}})

    def do_GET(self):
        url = urlparse(self.path)
        if url.path == "/phone":
            sub_id = parse_qs(url.query).get("sub_id", [""])[0]
            if sub_id not in PROJECTS:
                return self.refuse(400, "项目不存在", "1002")
            return self.reply(200, {"Status": "1", "Data": PROJECTS[sub_id]})
        img = url.path[len("/oss/"):]
        if url.path.startswith("/oss/") and img in IMAGES:
            return self.reply(200, blank_png(sorted(IMAGES).index(img) + 1), "image/png")
        self.refuse(404, "文件不存在", "1004")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
