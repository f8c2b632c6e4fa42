/* Stand-in for zlib128-tia.dll, the native zlib 1.2.8 build with minizip and a few helpers that
 * the program imports and that can't be had. Debian's zlib and minizip do the work: this file
 * defines only what the program calls and they lack. unzGetCurrentFileInfo64 below calls
 * minizip's function of the same name and copies minizip's own struct into the managed struct's
 * 32-bit fields; every other import is found in zlib and minizip themselves. Its pointer
 * parameter keeps minizip's declared type, but points at the managed layout below.
 * zipOpenNewFileInZip4_64 is imported but called by nothing, so its 32-bit entry info is not
 * converted. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <minizip/unzip.h>
#include <zlib.h>

/* ZlibDllWrapper.UnzipFileInfo */
typedef struct {
    uint32_t version, version_needed, flag, compression_method, dos_date, crc;
    uint64_t compressed_size, uncompressed_size;
    uint32_t size_filename, size_file_extra, size_file_comment, disk_num_start, internal_fa, external_fa;
    uint32_t tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year;
} managed_file_info;

static void *minizip(const char *name)
{
    return dlsym(RTLD_NEXT, name);
}

int unzGetCurrentFileInfo64(unzFile file, unz_file_info64 *managed, char *file_name, uLong file_name_size,
                            void *extra_field, uLong extra_field_size, char *comment, uLong comment_size)
{
    managed_file_info *info = (managed_file_info *)managed;
    int (*get)(unzFile, unz_file_info64 *, char *, uLong, void *, uLong, char *, uLong) =
        minizip("unzGetCurrentFileInfo64");
    unz_file_info64 own;
    int status = get(file, &own, file_name, file_name_size, extra_field, extra_field_size, comment, comment_size);
    if (status == UNZ_OK && info != NULL) {
        info->version = own.version;
        info->version_needed = own.version_needed;
        info->flag = own.flag;
        info->compression_method = own.compression_method;
        info->dos_date = own.dosDate;
        info->crc = own.crc;
        info->compressed_size = own.compressed_size;
        info->uncompressed_size = own.uncompressed_size;
        info->size_filename = own.size_filename;
        info->size_file_extra = own.size_file_extra;
        info->size_file_comment = own.size_file_comment;
        info->disk_num_start = own.disk_num_start;
        info->internal_fa = own.internal_fa;
        info->external_fa = own.external_fa;
        info->tm_sec = own.tmu_date.tm_sec;
        info->tm_min = own.tmu_date.tm_min;
        info->tm_hour = own.tmu_date.tm_hour;
        info->tm_mday = own.tmu_date.tm_mday;
        info->tm_mon = own.tmu_date.tm_mon;
        info->tm_year = own.tmu_date.tm_year;
    }
    return status;
}

/* The z_stream helpers of Zlib128Codec. */
z_stream *allocZStream(void) { return calloc(1, sizeof(z_stream)); }
uint32_t zStreamSize(void) { return sizeof(z_stream); }
void freeMemory(void *memory) { free(memory); }
uint32_t availIn(z_stream *zs) { return zs->avail_in; }
uint32_t availOut(z_stream *zs) { return zs->avail_out; }
uint32_t totalIn(z_stream *zs) { return (uint32_t)zs->total_in; }
uint32_t totalOut(z_stream *zs) { return (uint32_t)zs->total_out; }

/* Codec reads TotalOutput as the fill length of its buffer since the last reset. */
void resetOutputBuffer(z_stream *zs, uint32_t length, Bytef *buffer)
{
    zs->next_out = buffer;
    zs->avail_out = length;
    zs->total_out = 0;
}

void resetInputBuffer(z_stream *zs, uint32_t length, Bytef *buffer)
{
    zs->next_in = buffer;
    zs->avail_in = length;
    zs->total_in = 0;
}
