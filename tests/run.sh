#!/bin/sh
# Builds, then starts the built exe under Mono as a user would, one case a job.
# Needs a display (xvfb-run -a) for the error dialogs, which it closes with Return.
cd "$(dirname "$0")/.." || exit 1
dotnet build -nologo -v q >/dev/null || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
bin=$PWD/bin/Debug/net48 tmp=$(mktemp -d)
export MONO_IOMAP=all XDG_DATA_HOME=$tmp/data
passed=0 failed=0

# run CODE DIR EXE ARGS...: starts EXE from DIR, closes an error dialog when CODE is 1,
# and holds as it should when the exit code is CODE.
run() {
  want=$1 dir=$2 exe=$3; shift 3
  (cd "$dir" && exec timeout 60 mono "$exe" "$@") >"$tmp/out" 2>&1 &
  pid=$!
  [ "$want" = 1 ] && timeout 30 xdotool search --sync --onlyvisible --name . windowfocus --sync %1 key Return
  wait $pid
  code=$?
  [ $code = "$want" ] && return
  echo "exit code $code, not $want: $(cat "$tmp/out")"
  return 1
}
logged() { grep -q "$1" "$(ls "$XDG_DATA_HOME"/*/Logs/Menu-Start_*.log | tail -1)"; }
check() {
  name=$1; shift
  if "$@"; then passed=$((passed + 1)); echo "ok: $name"; else failed=$((failed + 1)); echo "FAILED: $name"; fi
}

mkdir "$tmp/a b" "$tmp/alone" && cp "$bin/BriritiaMenu.exe" "$bin/Briritia-Keuzemenu.ps1" "$tmp/a b"
cp "$bin/BriritiaMenu.exe" "$tmp/alone"
failing=$tmp/fail/System32/WindowsPowerShell/v1.0/powershell.exe
mkdir -p "${failing%/*}" && printf '#!/bin/sh\nexit 3\n' >"$failing" && chmod +x "$failing"

check "menu" eval 'run 0 stubs "$tmp/a b/BriritiaMenu.exe" && grep -q "script $tmp/a b/Briritia-Keuzemenu.ps1, action none" "$tmp/out"'
check "menu at IAS" eval 'run 0 stubs "$tmp/a b/BriritiaMenu.exe" --ias && grep -q "action IAS" "$tmp/out"'
check "unknown start option" eval 'run 1 stubs "$bin/BriritiaMenu.exe" --ias extra && logged "Onbekende startoptie"'
check "menu script missing" eval 'run 1 stubs "$tmp/alone/BriritiaMenu.exe" && logged "menu-opstartbestand ontbreekt"'
check "menu ends early" eval 'run 1 "$tmp/fail" "$bin/BriritiaMenu.exe" && logged "foutcode 3"'

rm -rf "$tmp"
echo "$passed passed, $failed failed"
[ $failed = 0 ]
