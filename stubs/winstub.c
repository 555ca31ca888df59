/* Stand-in for Windows (user32, kernel32, advapi32) and the Microsoft C and C++ runtime (msvcrt),
   which these Linux machines lack. It holds only the functions that the program reaches when it
   runs here; Mono's dllmap in src/App.config sends those libraries' names to the shared library
   that the build makes of this file. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

/* Pointer encoding: a per-process secret mixed in by XOR, so that decoding gives the pointer back. */
static uintptr_t secret;

__attribute__((constructor)) static void choose_secret(void)
{
	secret = ((uintptr_t)getpid() * 2654435761u) ^ (uintptr_t)&secret;
}

void *_encode_pointer(void *p)
{
	return (void *)((uintptr_t)p ^ secret);
}

void *_decode_pointer(void *p)
{
	return (void *)((uintptr_t)p ^ secret);
}

void _cexit(void)
{
	fflush(NULL);
}

/* The C++ heap. Its blocks sit below 2 GB, because the program keeps pointers in 32-bit fields as
   on its 32-bit host; a freed block is kept for the next request of its size. */
#define HEAP_SIZE (64u << 20)

struct block {
	size_t size;
	struct block *next;
};

static pthread_mutex_t heap_lock = PTHREAD_MUTEX_INITIALIZER;
static char *heap_next, *heap_end;
static struct block *free_blocks;

void *new(uint32_t n)
{
	size_t size = ((size_t)n + 15) & ~(size_t)15;
	struct block *b, **link;

	pthread_mutex_lock(&heap_lock);
	for (link = &free_blocks; (b = *link) != NULL && b->size != size; link = &b->next)
		;
	if (b != NULL) {
		*link = b->next;
	} else {
		if (heap_next == NULL) {
			char *heap = mmap(NULL, HEAP_SIZE, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
			if (heap != MAP_FAILED) {
				heap_next = heap;
				heap_end = heap + HEAP_SIZE;
			}
		}
		if (heap_next != NULL && (size_t)(heap_end - heap_next) >= sizeof *b + size) {
			b = (struct block *)heap_next;
			b->size = size;
			heap_next += sizeof *b + size;
		}
	}
	pthread_mutex_unlock(&heap_lock);
	return b != NULL ? b + 1 : NULL;
}

void delete(void *p)
{
	struct block *b = (struct block *)p - 1;

	if (p == NULL)
		return;
	pthread_mutex_lock(&heap_lock);
	b->next = free_blocks;
	free_blocks = b;
	pthread_mutex_unlock(&heap_lock);
}

/* std::string as the program's 32-bit C++ library lays it out: 16 bytes that hold the characters
   while the capacity is under 16, else a 32-bit pointer to them; then the size and the capacity. */
const char *GetStringData(const unsigned char *s)
{
	uint32_t capacity, characters;

	memcpy(&capacity, s + 20, sizeof capacity);
	if (capacity < 16)
		return (const char *)s;
	memcpy(&characters, s, sizeof characters);
	return (const char *)(uintptr_t)characters;
}

int32_t InterlockedIncrement(int32_t *p)
{
	return __atomic_add_fetch(p, 1, __ATOMIC_SEQ_CST);
}

int32_t InterlockedDecrement(int32_t *p)
{
	return __atomic_sub_fetch(p, 1, __ATOMIC_SEQ_CST);
}

/* A null handle is the only one known to be invalid here: Windows answers FALSE and
   ERROR_INVALID_HANDLE for it, and TRUE and ERROR_SUCCESS for a valid one. */
int EndDialog(void *dialog, int result)
{
	(void)result;
	return dialog != NULL;
}

int RegCloseKey(void *key)
{
	return key != NULL ? 0 : 6;
}
