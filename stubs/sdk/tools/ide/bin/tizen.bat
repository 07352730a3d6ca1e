#!/bin/sh
# Stand-in for the Tizen CLI: builds and signs a web app, and installs and runs it on the TV of the
# sdb stand-in, whose sdb.state it reads; installed apps go to installed.state beside it.
tools="$(cd "$(dirname "$0")/../.." && pwd)"
fail() { echo "tizen stand-in: $*" >&2; exit 1; }
connected() { grep -qxF "$serial" "$tools/sdb.state" 2>/dev/null || fail "device $serial is not connected"; }
command=$1; shift
while [ $# -gt 0 ]; do
    case "$1" in
        -s) serial=$2; shift;;
        -o) out=$2; shift;;
        -n) name=$2; shift;;
        -p) app=$2; shift;;
        --) dir=$2; shift;;
    esac
    shift
done
case "$command" in
    build-web)
        rm -rf .buildResult && mkdir .buildResult && cp -R ./* .buildResult/ || fail "build failed"
        echo "Build completed";;
    package)
        profile=$serial
        profiles=$(sed -n 's/^default\.profiles\.path=//p' "$tools/.tizen-cli-config" | sed 's/\\\(.\)/\1/g')
        block=$(sed -n "/<profile name=\"$profile\"/,/<\/profile>/p" "$profiles" 2>/dev/null)
        [ -n "$block" ] || fail "profile $profile is not in $profiles"
        for item in 0 1; do
            line=$(echo "$block" | grep "distributor=\"$item\"")
            for attr in key password; do
                file=$(echo "$line" | sed -n "s/.* $attr=\"\([^\"]*\)\".*/\1/p")
                [ -f "$file" ] || fail "profile $profile: $attr file of item $item is missing"
            done
        done
        references=$(cd "$dir" && find . -type f | sed 's|^\./||' | while read -r f; do
            echo "  <Reference URI=\"$f\" Sha256=\"$(sha256sum "$f" | cut -d' ' -f1)\"/>"
        done)
        signatures=$(mktemp -d)
        for signature in author-signature signature1; do
            printf '<Signature Id="%s" Profile="%s">\n%s\n</Signature>\n' "$signature" "$profile" "$references" > "$signatures/$signature.xml"
        done
        package="$out/$(sed -n 's|.*<name>\(.*\)</name>.*|\1|p' "$dir/config.xml").wgt"
        rm -f "$package"
        (cd "$dir" && zip -qr "$package" .) && zip -qj "$package" "$signatures"/*.xml || fail "packaging failed"
        rm -rf "$signatures"
        echo "Package File Location: $package";;
    install-permit)
        connected
        echo "Installing the permit on $serial: done";;
    install)
        connected
        id=$(unzip -p "$dir/$name" config.xml 2>/dev/null | sed -n 's/.*<tizen:application id="\([^"]*\)".*/\1/p')
        [ -n "$id" ] || fail "$dir/$name is not a package holding config.xml"
        echo "$serial $id" >> "$tools/installed.state"
        echo "Install completed";;
    run)
        connected
        grep -qxF "$serial $app" "$tools/installed.state" 2>/dev/null || fail "$app is not installed on $serial"
        echo "Launched $app on $serial";;
    *)
        fail "unsupported command: $command";;
esac
