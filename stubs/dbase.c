/* Stand-in for the Microsoft dBASE ODBC driver (unixODBC): CREATE TABLE writes an empty dBASE III file. */
#include <sql.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static char dbq[4096];

SQLRETURN SQLAllocHandle(SQLSMALLINT type, SQLHANDLE in, SQLHANDLE *out) { *out = dbq; return SQL_SUCCESS; }

SQLRETURN SQLFreeStmt(SQLHSTMT stmt, SQLUSMALLINT option) { return SQL_SUCCESS; }

SQLRETURN SQLMoreResults(SQLHSTMT stmt) { return SQL_NO_DATA; }

SQLRETURN SQLDriverConnect(SQLHDBC dbc, SQLHWND w, SQLCHAR *in, SQLSMALLINT len, SQLCHAR *out,
                           SQLSMALLINT max, SQLSMALLINT *outlen, SQLUSMALLINT completion)
{
    sscanf(strstr((char *)in, "Dbq=") + 4, "%4095[^;]", dbq);
    return SQL_SUCCESS;
}

SQLRETURN SQLExecDirect(SQLHSTMT stmt, SQLCHAR *sql, SQLINTEGER len)
{
    unsigned char head[32] = {3}, fields[32 * 255] = {0}, *f;
    char path[8192], *p = strchr((char *)sql, '['), *q = strchr(p, ']'), *t;
    int n = 0, size = 1;
    time_t now = time(NULL);
    struct tm *day = localtime(&now);
    snprintf(path, sizeof path, "%s/%.*s", dbq, (int)(q - p - 1), p + 1);
    while ((p = strchr(q, '[')) && (q = strchr(p, ']'))) {
        f = fields + 32 * n++;
        memcpy(f, p + 1, q - p - 1 < 10 ? q - p - 1 : 10);
        for (t = q + 1; *t == ' '; t++);
        if (!strncasecmp(t, "VARCHAR", 7)) f[11] = 'C', f[16] = atoi(t + 8);
        if (!strncasecmp(t, "FLOAT", 5)) f[11] = 'N', f[16] = 20, f[17] = 6;
        if (!strncasecmp(t, "DATETIME", 8)) f[11] = 'D', f[16] = 8;
        if (!strncasecmp(t, "INT", 3)) f[11] = 'N', f[16] = 11;
        if (!strncasecmp(t, "BIGINT", 6)) f[11] = 'N', f[16] = 20;
        if (!strncasecmp(t, "BIT", 3)) f[11] = 'L', f[16] = 1;
        size += f[16];
    }
    head[1] = day->tm_year, head[2] = day->tm_mon + 1, head[3] = day->tm_mday;
    head[8] = 32 * n + 33, head[9] = (32 * n + 33) >> 8, head[10] = size, head[11] = size >> 8;
    FILE *file = fopen(path, "wb");
    if (!file) return SQL_ERROR;
    fwrite(head, 32, 1, file);
    fwrite(fields, 32, n, file);
    fwrite("\r\x1a", 2, 1, file);
    fclose(file);
    return SQL_SUCCESS;
}
