/* Stand-in for the native Windows OfficeConnectionCreator.dll, built here into
 * libOfficeConnectionCreator.so beside the installer. GetCryptedPassword writes a
 * reversible encoding of its input (each byte as two hex digits) into the caller's
 * buffer; it returns 0 when the result does not fit in the size given. */
#include <stdio.h>
#include <string.h>

int GetCryptedPassword(const char *input, int outputSize, char **output)
{
    size_t length = strlen(input);
    size_t i;

    if (outputSize < 0 || length * 2 + 1 > (size_t)outputSize)
        return 0;

    for (i = 0; i < length; i++)
        sprintf(*output + i * 2, "%02x", (unsigned char)input[i]);
    (*output)[length * 2] = '\0';
    return 1;
}
