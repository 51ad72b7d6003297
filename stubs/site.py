# Stand-in for the game's official site (a game's server, which can't be had here).
# A small HTTP server on 127.0.0.1 that the program reaches as its HTTP proxy
# (http_proxy=http://127.0.0.1:PORT), so the program's own URLs stay as they are.
# It renders each page from site_data.json in the text that the program's parsers read:
# IE 7's serialization (upper-case tags, unquoted class values, CRLF).
# Usage: python3 stubs/site.py [PORT]   (8080 when none)
import html
import json
import os
import secrets
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(HERE, "site_data.json"), encoding="utf-8") as f:
    DATA = json.load(f)
ACCOUNT = DATA["account"]
KANOJOS = {k["id"]: k for k in DATA["kanojos"]}
PAGE_SIZE = 20
SESSIONS = set()
CRLF = "\r\n"
GREY = 'style="COLOR: #aaa"'


def e(s):
    return html.escape(str(s), quote=False)


def user_link(uid):
    name = DATA["users"].get(str(uid), "user%d" % uid)
    return '<A href="/user/%d/%s">%s</A>' % (uid, e(name), e(name))


def kanojo_link(kid):
    name = KANOJOS[kid]["name"] if kid in KANOJOS else "kanojo%d" % kid
    return '<A href="/kanojo/%d/%s">%s</A>' % (kid, e(name), e(name))


# Each kind of activity, in the two wordings the site uses.
ACTIVITY_TEXT = {
    ("U_Damage", "ja"): "{u} は、{k} にアプローチしました。",
    ("U_Damage", "en"): "{u} approached {k}.",
    ("U_Friend", "ja"): "{u} は、{k} を友達リストに追加しました。",
    ("U_Friend", "en"): "{u} added {k} to the friend list.",
    ("I_Friend", "ja"): "{u} は、{k} を友達リストに追加しました。",
    ("I_Friend", "en"): "{u} added {k} to the friend list.",
    ("I_Ntr", "ja"): "{me} は、{k} を {u} から奪いました。",
    ("I_Ntr", "en"): "{me} stole {k} from {u}.",
    ("U_Ntr", "ja"): "{k} は、{u} に奪われました。",
    ("U_Ntr", "en"): "{k} was stolen by {u}.",
    ("I_LvUp", "ja"): '{u} は、レベル "{lv}" になりました。',
    ("I_LvUp", "en"): '{u} became Lev."{lv}".',
    ("I_Create", "ja"): "{k} は、{u} のスキャンで生成されました。",
    ("I_Create", "en"): "{k} was generated from {u}'s scan.",
}


def activity_box(a):
    text = ACTIVITY_TEXT[(a["type"], a["lang"])].format(
        u=user_link(a["user"]), k=kanojo_link(a["kanojo"]), me=user_link(ACCOUNT["id"]), lv=a.get("level", 0))
    return ('<DIV class=activities_box><!-- left -->' + CRLF
            + '<DIV class=activities_left><IMG src="/profile_images/user/%d/1/icon.png"></DIV>' % a["user"]
            + '<DIV class=activities_right><SPAN>%s</SPAN><BR><SPAN>@&nbsp;%s ago</SPAN> </DIV></DIV>' % (text, a["ago"]))


def info_row(cls, label, lwidth, vwidth, value):
    return ('<TD class=%s %s width="%s">%s</TD>' % (cls, GREY, lwidth, label) + CRLF
            + '<TD class=%s width="%s">%s</TD>' % (cls, vwidth, value))


def page(title, body):
    return ("<HTML><HEAD><TITLE>%s</TITLE></HEAD>" % e(title) + CRLF + "<BODY>" + CRLF + body + CRLF + "</BODY></HTML>")


def login_page(error=""):
    return page("login", ('<DIV class=error>%s</DIV>' % e(error) if error else "")
                + '<FORM action="/login" method=post><INPUT name=email> <INPUT type=password name=password>'
                + ' <INPUT type=submit value=Login></FORM>')


def dashboard_page():
    a = ACCOUNT
    return page("dashboard", (
        '<DIV class=bb_sidebar><DIV class=bb_bt_sidebar><A href="/user/%d/%s">View as another</A></DIV></DIV>' % (a["id"], e(a["name"])) + CRLF
        + '<IMG class=icon src="/profile_images/user/%d/1/icon.png">' % a["id"] + CRLF
        + '<H1 class=name_user>%s</H1>' % e(a["name"]) + CRLF
        + '<TABLE><TBODY><TR vAlign=top>' + CRLF
        + info_row("user_info", "Level", "35%", "65%", a["level"]) + '</TR>' + CRLF
        + '<TR vAlign=top>' + CRLF + info_row("user_info", "Money", "35%", "65%", "{:,}".format(a["money"])) + '</TR>' + CRLF
        + '<TR vAlign=top>' + CRLF + info_row("user_info", "Stamina", "35%", "65%", CRLF
            + '<DIV class=bb_indicator><IMG class=bb_indicator_bar style="BORDER-RIGHT: #999 1px solid" height=12'
            + ' src="/img/others/gauge_stamina.png" width="%s%%"></DIV>' % a["stamina"]) + '</TR></TBODY></TABLE>' + CRLF
        + CRLF.join(activity_box(x) for x in DATA["activities"])))


def album_page(host, number):
    kanojos = DATA["kanojos"][(number - 1) * PAGE_SIZE:number * PAGE_SIZE]
    boxes = []
    for k in kanojos:
        link = "/kanojo/%d/%s" % (k["id"], e(k["name"]))
        boxes.append(
            '<DIV class=chara_status>'
            + '<DIV class=chara_status_info>' + CRLF
            + '<H4><A href="%s">%s</A> </H4>' % (link, e(k["name"])) + CRLF
            + '<DIV>from %s</DIV><SPAN>' % e(k["source"]) + CRLF
            + '<DIV class=love_gauge><IMG class=love_bar height=12 src="/img/others/gauge_love.png" width="%d%%"></DIV></SPAN></DIV>' % k["love"] + CRLF
            + '<DIV class=chara_status_icon><A href="%s"><IMG class=icon alt=%s src="http://%s/profile_images/kanojo/%d/1/icon.png" width=50 border=0></A></DIV></DIV>'
            % (link, e(k["name"]), host, k["id"]))
    return page("album", CRLF.join(boxes))


def kanojo_page(host, k):
    def row(label, value):
        return '<TR vAlign=top>' + CRLF + info_row("user_info", label, "35%", "65%", value) + '</TR>'
    return page(k["name"], (
        '<IMG class=kanojo src="http://%s/profile_images/kanojo/%d/1/full.png">' % (host, k["id"]) + CRLF
        + '<H1 class=name_kanojo style="WIDTH: 300px">%s</H1>' % e(k["name"]) + CRLF
        + '<TABLE><TBODY>' + CRLF
        + CRLF.join([row("Birthday", k["birthday"]), row("Place of birth", e(k["place"])), row("Nationality", e(k["nationality"])),
                     row("The source", '<A id=show_product_info href="#" onclick="return false;">%s</A>' % e(k["source"]))])
        + '</TBODY></TABLE>' + CRLF
        + '<TABLE><TBODY><TR>' + CRLF + info_row("product_info", "Company Name", "25%", "65%", e(k["company"])) + '</TR>' + CRLF
        + '<TR>' + CRLF + info_row("product_info", "Category", "25%", "75%", e(k["category"])) + '</TR>' + CRLF
        + '<TR>' + CRLF + info_row("product_info", "Total Scanned", "25%", "75%", k["scanned"]) + '</TR>' + CRLF
        + '<TR>' + CRLF + info_row("product_info", "Rank", "25%", "75%", CRLF + '<DIV>%s</DIV>' % e(k["rank"])) + '</TR></TBODY></TABLE>' + CRLF
        + '<H1 class=corner_name>Followers : %d</H1>' % k["followers"]))


with open(os.path.join(HERE, "profile.png"), "rb") as f:
    PNG = f.read()


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body, ctype="text/html; charset=utf-8", headers=()):
        data = body.encode("utf-8") if isinstance(body, str) else body
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(data)

    def target(self):
        # As a proxy the request line holds the absolute URL; asked directly, only the path.
        url = urlsplit(self.path)
        host = url.netloc or self.headers.get("Host", "127.0.0.1")
        return host, url.path, parse_qs(url.query)

    def logged_in(self):
        cookies = self.headers.get("Cookie", "")
        return any(c.strip() in SESSIONS for c in cookies.split(";"))

    def redirect(self, host, path, headers=()):
        self.send(302, "", headers=[("Location", "http://%s/%s" % (host, path))] + list(headers))

    def do_POST(self):
        host, path, _ = self.target()
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8"))
        if path != "/login":
            return self.send(404, page("404", "Not Found"))
        if (form.get("email", [""])[0] == ACCOUNT["mail"] and form.get("password", [""])[0] == ACCOUNT["password"]):
            token = "session=" + secrets.token_hex(16)
            SESSIONS.add(token)
            return self.redirect(host, "dashboard", [("Set-Cookie", token + "; path=/")])
        self.send(200, login_page("メールアドレスかパスワードが違います。"))

    def do_GET(self):
        host, path, query = self.target()
        parts = path.strip("/").split("/")
        if path.startswith("/profile_images/"):
            return self.send(200, PNG, "image/png")
        if path == "/login":
            return self.send(200, login_page())
        if not self.logged_in():
            return self.redirect(host, "login")
        if path == "/dashboard":
            return self.send(200, dashboard_page())
        if path == "/album":
            return self.send(200, album_page(host, int(query.get("page", ["1"])[0])))
        if parts[0] == "kanojo" and len(parts) >= 2 and parts[1].isdigit() and int(parts[1]) in KANOJOS:
            return self.send(200, kanojo_page(host, KANOJOS[int(parts[1])]))
        self.send(404, page("404", "Not Found"))


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("stand-in site on 127.0.0.1:%d" % port, flush=True)
    server.serve_forever()
