#!/usr/bin/env bash
# Tests de bout en bout : UpdaterX.exe et NitroUpdater.exe construits dans src/bin, contre le stand-in
# stubs/serveurs.py (root : ports 21, 22, 443 et /etc/hosts), sous Xvfb, xdotool cliquant les boutons.
set -u
racine=$(cd "$(dirname "$0")/.." && pwd)
T=$(mktemp -d)
export MONO_IOMAP=all TMPDIR=$T
Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3> "$T/ecran" 2>/dev/null &
xvfb=$!
for i in $(seq 50); do [ -s "$T/ecran" ] && break; sleep 0.2; done
export DISPLAY=:$(cat "$T/ecran")
srv=
trap 'kill $xvfb $srv 2>/dev/null; pkill -f "UpdaterX.exe|Tfs" 2>/dev/null; rm -rf "$T"' EXIT
passes=0
echecs=0

verifie() { "$@" || { echo "  echec : $*"; return 1; }; }

serveurs() { # relance le stand-in avec les ports FTP $1
    [ -n "$srv" ] && kill $srv && wait $srv 2>/dev/null
    /usr/bin/python3 "$racine/stubs/serveurs.py" "$T/srv" "$1" > "$T/srv.log" 2>&1 &
    srv=$!
    for i in $(seq 60); do grep -q pret "$T/srv.log" && return 0; sleep 0.5; done
    return 1
}

cliquer() { # attend une fenetre visible dont le nom suit l'expression $1 et clique dedans
    local w i
    for i in $(seq 60); do
        w=$(xdotool search --onlyvisible --name "$1" 2>/dev/null | head -1)
        [ -n "$w" ] && { xdotool mousemove --window $w 10 10 click 1; return 0; }
        sleep 0.5
    done
    return 1
}

fini() { # attend la fin du processus $1
    for i in $(seq 40); do kill -0 $1 2>/dev/null || return 0; sleep 0.5; done
    return 1
}

updaterx() { # dossier d'application neuf, Tfs en marche, puis UpdaterX.exe lance avec les arguments donnes
    rm -rf "$T/app" && mkdir "$T/app" && cd "$T/app" || return 1
    cp "$racine/src/bin/UpdaterX.exe" /bin/sleep . && mv sleep Tfs
    echo ancien > Tfs.exe; echo ancien > Ancien.dll; echo doc > doc.pdf; echo maj > MAJ.bat
    (exec ./Tfs 300 &)
    ls -l > "$T/avant"
    mono UpdaterX.exe "$@" > "$T/app.log" 2>&1 &
    app=$!
}

mise_a_jour() { # Ok, puis OK sur la boite de fin de telechargement
    updaterx Tfs.exe Rep
    verifie cliquer ^Ok$ && verifie cliquer 'chargement termin' && verifie cliquer ^OK$ && verifie fini $app
}

test_mise_a_jour() {
    mise_a_jour &&
    verifie cmp Tfs.exe "$T/srv/Sources/Tfs.exe" && verifie cmp Second.dll "$T/srv/Sources/Second.dll" &&
    verifie cmp Gros.dat "$T/srv/Sources/Gros.dat" &&
    verifie [ -e doc.pdf -a -e MAJ.bat -a -e UpdaterX.exe ] && verifie [ ! -e Ancien.dll -a ! -e tmp -a ! -e Help ] &&
    verifie [ -z "$(pgrep -x -r R,S,D Tfs)" ] &&
    for i in $(seq 20); do [ -e lance.txt ] && return 0; sleep 0.5; done && verifie [ -e lance.txt ]
}

test_repli_ftp_actif() {
    mise_a_jour && verifie cmp Tfs.exe "$T/srv/Sources/Tfs.exe" && verifie grep -qE "] (PORT|EPRT) " "$T/srv.log"
}

test_serveur_injoignable() {
    updaterx Tfs.exe Rep
    verifie cliquer ^Ok$ && verifie cliquer ^OK$ && verifie fini $app && verifie cmp <(ls -l) "$T/avant"
}

test_arguments_manquants() {
    updaterx
    verifie cliquer ^OK$ && verifie fini $app
}

test_nitro() {
    rm -rf "$T/nitro" && mkdir -p "$T/nitro/sous" && cd "$T/nitro" || return 1
    echo ancien > a.txt; echo ancien > sous/b.txt; echo garde > c.txt; echo ancien > manque.txt
    printf 'manque.txt\r\n' > "$T/srv/dev/Nitro/SysRaw/mConfig.txt" # absent du serveur : l'ancien reste
    mono "$racine/src/bin/NitroUpdater.exe" "$T/nitro" >/dev/null 2>&1; verifie grep -q ancien manque.txt || return 1
    printf 'a.txt\r\n\r\nsous/b.txt\r\n../dehors.txt\r\n%s\r\n' "$T/absolu.txt" > "$T/srv/dev/Nitro/SysRaw/mConfig.txt"
    verifie mono "$racine/src/bin/NitroUpdater.exe" "$T/nitro" &&
    verifie cmp a.txt "$T/srv/dev/Nitro/SysRaw/a.txt" && verifie cmp sous/b.txt "$T/srv/dev/Nitro/SysRaw/sous/b.txt" &&
    verifie grep -q garde c.txt && verifie [ ! -e "$T/dehors.txt" -a ! -e "$T/absolu.txt" -a ! -e "$T/NitroUpdater" ]
}

lancer() { # $1 : nom du test
    if "$1"; then passes=$((passes + 1)); echo "ok - $1"; else echecs=$((echecs + 1)); echo "ECHEC - $1"; fi
    cd "$T"
    pkill -f "UpdaterX.exe|Tfs" 2>/dev/null
}

# Fichiers servis : Sources/ liste en FTP, Rep/Sources/ telecharge en HTTPS, dev/Nitro/SysRaw/ aussi.
mkdir -p "$T/srv/Sources" "$T/srv/dev/Nitro/SysRaw/sous" && ln -s . "$T/srv/Rep"
echo 'class Tfs { static void Main() { System.IO.File.WriteAllText("lance.txt", "ok"); } }' > "$T/Tfs.cs"
mcs -out:"$T/srv/Sources/Tfs.exe" "$T/Tfs.cs" >/dev/null
echo nouveau > "$T/srv/Sources/Second.dll"; echo aide > "$T/srv/Sources/Help"
head -c 50M /dev/urandom > "$T/srv/Sources/Gros.dat" # encore en cours quand Tfs.exe est arrive
echo nouveau-a > "$T/srv/dev/Nitro/SysRaw/a.txt"; echo nouveau-b > "$T/srv/dev/Nitro/SysRaw/sous/b.txt"
echo dehors > "$T/srv/dev/Nitro/dehors.txt"

serveurs 22,21; lancer test_mise_a_jour; lancer test_nitro; lancer test_arguments_manquants
serveurs 21; lancer test_repli_ftp_actif
serveurs ""; lancer test_serveur_injoignable
echo "$passes passed, $echecs failed"
[ $echecs -eq 0 ] && [ $passes -eq 5 ]
