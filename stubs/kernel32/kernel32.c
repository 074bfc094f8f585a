/*
 * Stand-in for the Windows kernel32 library (not available under Mono): GetPrivateProfileStringA,
 * reading an INI or UDL file as the Windows call does for the plug-in's callers. The build compiles
 * it with cc and maps the plug-in's kernel32.dll imports to it (CALLAREL.dll.config).
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* The file as UTF-8 text: a UTF-16LE file with a byte-order mark is converted, other text kept. */
static char *read_text(const char *path)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	long n = ftell(f);
	fseek(f, 0, SEEK_SET);
	unsigned char *raw = malloc(n + 1);
	n = (long)fread(raw, 1, n, f);
	fclose(f);
	raw[n] = 0;
	if (n < 2 || raw[0] != 0xFF || raw[1] != 0xFE)
		return (char *)raw;

	char *text = malloc((size_t)n * 2 + 1), *out = text;
	for (long i = 2; i + 1 < n; i += 2) {
		unsigned long c = raw[i] | (raw[i + 1] << 8);
		if (c >= 0xD800 && c < 0xDC00 && i + 3 < n) {
			unsigned long low = raw[i + 2] | (raw[i + 3] << 8);
			c = 0x10000 + ((c - 0xD800) << 10) + (low - 0xDC00);
			i += 2;
		}
		if (c < 0x80) {
			*out++ = (char)c;
		} else if (c < 0x800) {
			*out++ = (char)(0xC0 | (c >> 6));
			*out++ = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			*out++ = (char)(0xE0 | (c >> 12));
			*out++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*out++ = (char)(0x80 | (c & 0x3F));
		} else {
			*out++ = (char)(0xF0 | (c >> 18));
			*out++ = (char)(0x80 | ((c >> 12) & 0x3F));
			*out++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*out = 0;
	free(raw);
	return text;
}

static char *trim(char *s)
{
	while (isspace((unsigned char)*s))
		s++;
	char *end = s + strlen(s);
	while (end > s && isspace((unsigned char)end[-1]))
		*--end = 0;
	return s;
}

/*
 * Copies the value of key in [section] (names matched ignoring case; ';' starts a comment line) or
 * the default when the file, section or key is missing: at most size-1 characters and a NUL.
 * Returns the number of characters copied.
 */
unsigned int GetPrivateProfileStringA(const char *section, const char *key, const char *def,
	char *buffer, unsigned int size, const char *file)
{
	const char *result = def ? def : "";
	char *text = (section && key && file) ? read_text(file) : NULL;
	int in_section = 0;

	for (char *line = text ? strtok(text, "\r\n") : NULL; line; line = strtok(NULL, "\r\n")) {
		line = trim(line);
		if (*line == ';')
			continue;
		if (*line == '[') {
			char *close = strchr(line, ']');
			if (close)
				*close = 0;
			in_section = close && strcasecmp(trim(line + 1), section) == 0;
			continue;
		}
		char *eq = strchr(line, '=');
		if (!in_section || !eq)
			continue;
		*eq = 0;
		if (strcasecmp(trim(line), key) == 0) {
			result = trim(eq + 1);
			break;
		}
	}

	unsigned int count = 0;
	if (size > 0) {
		count = (unsigned int)strlen(result);
		if (count > size - 1)
			count = size - 1;
		memcpy(buffer, result, count);
		buffer[count] = 0;
	}
	free(text);
	return count;
}
