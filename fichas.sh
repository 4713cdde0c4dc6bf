#!/usr/bin/env bash
# Fichas: instala lo que falta, compila, arranca el sitio y corre las pruebas.
#   ./fichas.sh test                 compila, arranca todo con los datos de prueba, corre las pruebas y detiene todo
#   ./fichas.sh start [datos.sql..]  compila y arranca: stand-in de SQL Server, fastcgi-mono-server4 y nginx
#   ./fichas.sh stop                 detiene lo que start arranco
# Ajustes (variables de entorno): FICHAS_PUERTO (8080), FICHAS_PUERTO_FCGI (9000), FICHAS_RUN (.run);
# el puerto del servidor SQL es el de conString en src/Web/Web.config.
set -euo pipefail
RAIZ=$(cd "$(dirname "$0")" && pwd)
WEB=$RAIZ/src/Web
RUN=${FICHAS_RUN:-$RAIZ/.run}
PUERTO=${FICHAS_PUERTO:-8080}
PUERTO_FCGI=${FICHAS_PUERTO_FCGI:-9000}
PUERTO_SQL=$(grep -o 'Data Source=127.0.0.1,[0-9]*' "$WEB/Web.config" | cut -d, -f2)

instalar() {
    local faltan=()
    dpkg -s mono-complete >/dev/null 2>&1 || faltan+=(mono-complete)
    command -v fastcgi-mono-server4 >/dev/null || faltan+=(mono-fastcgi-server4)
    command -v nginx >/dev/null || faltan+=(nginx-light)
    command -v sqlite3 >/dev/null || faltan+=(sqlite3)
    command -v npm >/dev/null || faltan+=(npm)
    command -v curl >/dev/null || faltan+=(curl)
    if [ ${#faltan[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${faltan[@]}" >/dev/null
    fi
}

compilar() {
    dotnet build "$RAIZ/src/Fichas.csproj" -c Release -nologo -v q
    dotnet build "$RAIZ/stubs/SqlServer/SqlServer.csproj" -c Release -nologo -v q -o "$RUN/sqlserver"
}

esperar_puerto() {
    for _ in $(seq 1 60); do
        (echo > /dev/tcp/127.0.0.1/"$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "No responde el puerto $1" >&2; return 1
}

arrancar() {
    mkdir -p "$RUN" "$WEB/App_Data"
    rm -f "$RUN"/fichas.db*
    dotnet "$RUN/sqlserver/SqlServer.dll" --port "$PUERTO_SQL" --db "$RUN/fichas.db" "$RAIZ/database/Fichas.sql" "$@" \
        > "$RUN/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    esperar_puerto "$PUERTO_SQL"
    [ -f "$WEB/App_Data/aspnetdb.sqlite" ] || sqlite3 "$WEB/App_Data/aspnetdb.sqlite" < "$RAIZ/database/aspnetdb.sql"
    fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:"$PUERTO_FCGI" > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    esperar_puerto "$PUERTO_FCGI"
    cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$PUERTO;
        root $WEB;
        charset utf-8;
        location = / { return 302 /Presentacion/frmIniciarSession.aspx; }
        # Mono no resuelve "~/" en Response.Redirect cuando la URL lleva ':' (p. ej. una hora en la consulta):
        # el navegador pide entonces .../~/ruta; se le devuelve a /ruta.
        location ~ /~/ { rewrite ^.*/~/(.*)\$ /\$1 redirect; }
        location / {
            fastcgi_pass 127.0.0.1:$PUERTO_FCGI;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
    echo $! > "$RUN/nginx-main.pid"
    esperar_puerto "$PUERTO"
    # La primera pagina compila el sitio: se espera a que responda.
    for _ in $(seq 1 120); do
        curl -sf -o /dev/null "http://127.0.0.1:$PUERTO/About.aspx" && break
        sleep 1
    done
    echo "Fichas: http://127.0.0.1:$PUERTO/"
}

detener() {
    for s in nginx-main fastcgi sqlserver; do
        [ -f "$RUN/$s.pid" ] && { kill "$(cat "$RUN/$s.pid")" 2>/dev/null || true; rm -f "$RUN/$s.pid"; }
    done
    return 0
}

case "${1:-}" in
    start) shift; instalar; compilar; detener; arrancar "$@" ;;
    stop) detener ;;
    test)
        instalar; compilar; detener
        trap detener EXIT
        arrancar "$RAIZ/tests/datos/Fichas.Datos.sql"
        FICHAS_URL="http://127.0.0.1:$PUERTO" FICHAS_DB="$RUN/fichas.db" \
            dotnet test "$RAIZ/tests/Fichas.Tests/Fichas.Tests.csproj" -nologo
        ;;
    *) echo "Uso: $0 test | start [datos.sql ...] | stop" >&2; exit 2 ;;
esac
