# Stand-in for the SSO server, which cannot be had here: its own users and passwords,
# answering ValidateUserPassword and SetSecretQuestionAnswer; what it was sent is kept in a JSON file.
# Usage: python3 sso.py HOST:PORT STATEFILE
import json, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

USERS = {"SSO01": "Sso@2468", "SSO02": "Sso@2468"}
answers = {}

class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(int(self.headers["Content-Length"])).decode()).items()}
        user = form.get("UserId", "")
        if user not in USERS:
            status, message = False, "SSO: unknown user " + user
        elif self.path == "/ValidateUserPassword":
            status = form.get("Password") == USERS[user]
            message = "Valid Password" if status else "SSO: the password does not match"
        else:
            answers[user] = {"QuestCode": form.get("QuestCode"), "Answer": form.get("Answer")}
            with open(sys.argv[2], "w") as f:
                json.dump(answers, f)
            status, message = True, "Secret question and answer set"
        body = json.dumps({"ResponseStatus": status, "ResponseMessage": message}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

host, port = sys.argv[1].split(":")
HTTPServer((host, int(port)), Handler).serve_forever()
