#!/usr/bin/env bash
# The Active Directory stand-in: Debian's slapd (packages slapd, ldap-utils) on 127.0.0.1 at a port of its
# own, with the AD / Exchange schema (ad.schema) and the seed (domain.ldif, configuration.ldif), in a run
# folder under the temp folder. slapd runs as a normal background process, stopped by its pid.
#   ad.sh start [port]   loads the seed, starts slapd on 127.0.0.1:<port> (3899) and prints the run folder
#   ad.sh stop <folder>  stops the slapd whose pid is in <folder>/slapd.pid and removes the folder
set -e
here=$(cd "$(dirname "$0")" && pwd)
case "$1" in
start)
    port=${2:-3899}
    run=$(mktemp -d "${TMPDIR:-/tmp}/ad-standin.XXXXXX")
    mkdir "$run/domain" "$run/configuration"
    sed -e "s|@AD@|$here|g" -e "s|@RUN@|$run|g" "$here/slapd.conf" > "$run/slapd.conf"
    slapadd -q -f "$run/slapd.conf" -b "DC=corp,DC=local" -l "$here/domain.ldif"
    slapadd -q -f "$run/slapd.conf" -b "CN=Configuration,DC=corp,DC=local" -l "$here/configuration.ldif"
    if ! slapd -f "$run/slapd.conf" -h "ldap://127.0.0.1:$port/" >/dev/null; then
        rm -rf "$run"
        echo "$0: slapd did not start on 127.0.0.1:$port (is the port in use?)" >&2
        exit 1
    fi
    for i in $(seq 100); do
        ldapsearch -x -H "ldap://127.0.0.1:$port/" -b "" -s base >/dev/null 2>&1 && break
        sleep 0.1
    done
    echo "$run"
    ;;
stop)
    pid=$(cat "$2/slapd.pid")
    kill "$pid"
    # until it has ended (an ended process that is not yet reaped counts as ended)
    while [ -e "/proc/$pid" ] && ! grep -q ') Z' "/proc/$pid/stat" 2>/dev/null; do sleep 0.1; done
    rm -rf "$2"
    ;;
*)
    echo "usage: $0 start [port] | stop <run folder>" >&2
    exit 2
    ;;
esac
