# Stand-in Windows environment for running the cleaner under Mono (source it: . stubs/windows-env.sh).
# Windows' known folders are read from environment variables of their names when the shell call
# fails, as it does here; each one unset is pointed at a folder under one stand-in drive root
# ($CLEANER_ROOT, default ~/.cleaner-root), and Mono's registry (HKLM, HKCR) is kept beside it.
# The keys every Windows has and the cleaner reads unguarded are created when missing.
: "${CLEANER_ROOT:=$HOME/.cleaner-root}"
_user="$CLEANER_ROOT/Users/$(id -un)"
for _pair in \
    Windows=Windows System=Windows/System32 SystemX86=Windows/SysWOW64 Fonts=Windows/Fonts \
    ProgramFiles="Program Files" ProgramFilesX86="Program Files (x86)" \
    ProgramFilesCommon="Program Files/Common Files" ProgramFilesCommonX86="Program Files (x86)/Common Files" \
    ProgramData=ProgramData CommonAppData=ProgramData \
    CommonPrograms="ProgramData/Microsoft/Windows/Start Menu/Programs" \
    CommonStartup="ProgramData/Microsoft/Windows/Start Menu/Programs/Startup" \
    PublicDesktop=Users/Public/Desktop; do
    _name=${_pair%%=*}
    [ -n "${!_name}" ] || export "$_name=$CLEANER_ROOT/${_pair#*=}"
done
for _pair in \
    UserProfile=. Desktop=Desktop Documents=Documents AppData=AppData/Roaming LocalAppData=AppData/Local \
    Temp=AppData/Local/Temp Recent=AppData/Roaming/Microsoft/Windows/Recent \
    Programs="AppData/Roaming/Microsoft/Windows/Start Menu/Programs" \
    Startup="AppData/Roaming/Microsoft/Windows/Start Menu/Programs/Startup" \
    InternetCache="AppData/Local/Microsoft/Windows/INetCache" Cookies=AppData/Roaming/Microsoft/Windows/Cookies \
    History=AppData/Local/Microsoft/Windows/History; do
    _name=${_pair%%=*}
    [ -n "${!_name}" ] || export "$_name=$_user/${_pair#*=}"
done
for _name in Windows System SystemX86 Fonts ProgramFiles ProgramFilesX86 ProgramFilesCommon ProgramFilesCommonX86 \
    ProgramData CommonPrograms CommonStartup PublicDesktop UserProfile Desktop Documents AppData LocalAppData Temp \
    Recent Programs Startup InternetCache Cookies History; do
    mkdir -p "${!_name}"
done
: "${MONO_REGISTRY_PATH:=$CLEANER_ROOT/registry}"
: "${DnsCache:=$CLEANER_ROOT/Windows/System32/dnscache.txt}"
: "${RestorePoints:=$CLEANER_ROOT/System Volume Information/restorepoints.txt}"
export MONO_REGISTRY_PATH DnsCache RestorePoints MONO_IOMAP=all
mkdir -p "$(dirname "$RestorePoints")" "$HOME/.mono/registry/CurrentUser/software/microsoft/internet explorer" \
    "$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion"/{run,runonce} \
    "$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/windows/currentversion"/{run,runonce} \
    "$MONO_REGISTRY_PATH"/ClassesRoot/{clsid,interface,typelib,wow6432node/clsid,wow6432node/interface} \
    "$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/windows/currentversion/explorer/volumecaches/thumbnail cache"
_cv="$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/windows/currentversion"
if [ ! -f "$_cv/values.xml" ]; then
    mkdir -p "$_cv"
    printf '<values>\n<value name="ProgramW6432Dir"\ntype="string">%s</value>\n<value name="CommonW6432Dir"\ntype="string">%s</value>\n</values>\n' \
        "$ProgramFiles" "$ProgramFilesCommon" > "$_cv/values.xml"
fi
unset _pair _name _user _cv
