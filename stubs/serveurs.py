# Stand-in des serveurs de mise a jour (FTP et HTTPS de updates.example et ftp.example),
# pour essayer et tester UpdaterX et NitroUpdater sur cette machine. Ce n'est pas le vrai serveur.
# Usage (root, avec /usr/bin/python3 pour pyftpdlib) : python3 serveurs.py DOSSIER [PORTS_FTP]
# Sert DOSSIER en HTTPS (443) et en FTP sur PORTS_FTP ("22,21" par defaut, "" pour aucun).
import functools, http.server, os, ssl, subprocess, sys, threading
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

dossier = os.path.abspath(sys.argv[1])
ports_ftp = [int(p) for p in (sys.argv[2] if len(sys.argv) > 2 else "22,21").split(",") if p]

# Les noms d'hotes du code pointent sur cette machine.
with open("/etc/hosts") as f:
    hosts = f.read()
if "updates.example ftp.example" not in hosts:
    with open("/etc/hosts", "a") as f:
        f.write("127.0.0.1 updates.example ftp.example\n")

# Certificat auto-signe pour updates.example, fait au premier demarrage puis garde : cert-sync, qui range
# les certificats sous le nom de leur sujet, retire un ancien de meme sujet avec le nouveau.
tmp = os.path.expanduser("~/.cache/stand-in-updates.example")
cle, cert = os.path.join(tmp, "key.pem"), os.path.join(tmp, "cert.pem")
if not os.path.exists(cert):
    os.makedirs(tmp, exist_ok=True)
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-subj", "/CN=updates.example",
                    "-addext", "subjectAltName=DNS:updates.example", "-keyout", cle, "-out", cert, "-days", "365"],
                   check=True, capture_output=True)
subprocess.run(["cert-sync", "--user", cert], check=True, capture_output=True)

gestionnaire = functools.partial(http.server.SimpleHTTPRequestHandler, directory=dossier)
serveur = http.server.ThreadingHTTPServer(("127.0.0.1", 443), gestionnaire)
contexte = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
contexte.load_cert_chain(cert, cle)
serveur.socket = contexte.wrap_socket(serveur.socket, server_side=True)
threading.Thread(target=serveur.serve_forever, daemon=True).start()

autorisations = DummyAuthorizer()
autorisations.add_user("FTP_USER_PLACEHOLDER", "FTP_PASSWORD_PLACEHOLDER", dossier, perm="elr")
FTPHandler.authorizer = autorisations
FTPHandler.log_cmds_list = FTPHandler.log_cmds_list + ["PASV", "EPSV", "PORT", "EPRT"]  # le mode se lit au journal
serveurs_ftp = [FTPServer(("127.0.0.1", port), FTPHandler) for port in ports_ftp]
print("pret", flush=True)
if serveurs_ftp:
    serveurs_ftp[0].serve_forever()
else:
    threading.Event().wait()
