/*
 * スタブ: KERNEL32.DLL の GetPrivateProfileString / WritePrivateProfileString の代わりとなる
 * ネイティブライブラリです (Mono の dllmap で振り向けます)。
 * Windows と同じように INI ファイルを読み書きします。セクション名とキー名は大文字小文字を区別せず、
 * 書き込み時にはファイルとセクションを作ります。ファイル名の '\' はパスの区切りとして扱います。
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* ファイル名の '\' を '/' に置き換えた複製を返す */
static char *unix_path(const char *path)
{
	char *p = strdup(path), *c;
	for (c = p; *c; c++)
		if (*c == '\\') *c = '/';
	return p;
}

/* ファイル全体を読み込む。無ければ空文字列 */
static char *read_all(const char *path)
{
	FILE *f = fopen(path, "rb");
	long n = 0;
	char *buf;
	if (f != NULL && fseek(f, 0, SEEK_END) == 0) n = ftell(f);
	buf = calloc(n + 1, 1);
	if (f != NULL) {
		rewind(f);
		n = (long)fread(buf, 1, n, f);
		buf[n] = '\0';
		fclose(f);
	}
	return buf;
}

/* s から len 文字の前後の空白を除いた範囲を返す */
static void trim(const char **s, size_t *len)
{
	while (*len > 0 && isspace((unsigned char)**s)) { (*s)++; (*len)--; }
	while (*len > 0 && isspace((unsigned char)(*s)[*len - 1])) (*len)--;
}

/* 行が [section] なら 1 */
static int is_section(const char *line, size_t len, const char *section)
{
	const char *end;
	trim(&line, &len);
	if (len < 2 || line[0] != '[' || (end = memchr(line, ']', len)) == NULL) return 0;
	if (section == NULL) return 1;
	line++;
	len = end - line;
	trim(&line, &len);
	return len == strlen(section) && strncasecmp(line, section, len) == 0;
}

/*
 * セクションのキーを探す。見つかれば行の先頭と長さ、値を返す。
 * セクションの終わり (最後の空でない行の次) を *sect_end に返す。無ければ NULL
 */
static const char *find_key(const char *text, const char *section, const char *key,
	const char **value, size_t *vlen, size_t *line_len, const char **sect_end)
{
	const char *p = text;
	int in_section = 0;
	*sect_end = NULL;
	while (*p) {
		const char *nl = strchr(p, '\n');
		size_t len = nl ? (size_t)(nl - p) : strlen(p);
		const char *next = nl ? nl + 1 : p + len;
		if (is_section(p, len, NULL)) {
			if (in_section) return NULL;
			in_section = is_section(p, len, section);
			if (in_section) *sect_end = next;
		} else if (in_section) {
			const char *eq = memchr(p, '=', len);
			const char *k = p;
			size_t klen = eq ? (size_t)(eq - p) : 0;
			trim(&k, &klen);
			if (eq != NULL && klen == strlen(key) && strncasecmp(k, key, klen) == 0) {
				*value = eq + 1;
				*vlen = len - (eq + 1 - p);
				*line_len = len;
				return p;
			}
			{
				const char *t = p;
				size_t tlen = len;
				trim(&t, &tlen);
				if (tlen > 0) *sect_end = next;
			}
		}
		p = next;
	}
	return NULL;
}

unsigned int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
	char *lpReturnedString, unsigned int nSize, const char *lpFileName)
{
	char *path = unix_path(lpFileName), *text = read_all(path);
	const char *value = lpDefault ? lpDefault : "", *sect_end;
	size_t vlen = strlen(value), line_len;
	unsigned int n;
	if (find_key(text, lpAppName, lpKeyName, &value, &vlen, &line_len, &sect_end) != NULL) {
		trim(&value, &vlen);
		/* 値を囲む引用符は外す */
		if (vlen >= 2 && (value[0] == '"' || value[0] == '\'') && value[vlen - 1] == value[0]) { value++; vlen -= 2; }
	} else {
		/* 既定値の末尾の空白は除く */
		while (vlen > 0 && isspace((unsigned char)value[vlen - 1])) vlen--;
	}
	n = 0;
	if (nSize > 0) {
		n = vlen < nSize - 1 ? (unsigned int)vlen : nSize - 1;
		memcpy(lpReturnedString, value, n);
		lpReturnedString[n] = '\0';
	}
	free(text);
	free(path);
	return n;
}

unsigned int WritePrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpString,
	const char *lpFileName)
{
	char *path = unix_path(lpFileName), *text = read_all(path);
	const char *value, *sect_end, *line;
	size_t vlen, line_len;
	FILE *f;
	int ok = 0;
	line = find_key(text, lpAppName, lpKeyName, &value, &vlen, &line_len, &sect_end);
	f = fopen(path, "wb");
	if (f != NULL) {
		if (line != NULL) {
			/* 既存のキーの行を置き換える */
			const char *rest = line + line_len;
			if (rest > line && rest[-1] == '\r') rest--;
			fwrite(text, 1, line - text, f);
			fprintf(f, "%s=%s", lpKeyName, lpString);
			fputs(rest, f);
		} else if (sect_end != NULL) {
			/* セクションの最後にキーを加える */
			fwrite(text, 1, sect_end - text, f);
			if (sect_end > text && sect_end[-1] != '\n') fputs("\r\n", f);
			fprintf(f, "%s=%s\r\n", lpKeyName, lpString);
			fputs(sect_end, f);
		} else {
			/* セクションを作る */
			size_t len = strlen(text);
			fputs(text, f);
			if (len > 0 && text[len - 1] != '\n') fputs("\r\n", f);
			fprintf(f, "[%s]\r\n%s=%s\r\n", lpAppName, lpKeyName, lpString);
		}
		ok = fclose(f) == 0;
	}
	free(text);
	free(path);
	return ok;
}
