/* Stand-in for macOS's Objective-C runtime with AppKit's NSApplication and NSImage: what DockIcon sends. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* NSData as the stand-in Foundation lays it out; an NSImage counts its owners and copies the PNG data it was made from. */
typedef struct
{
	int64_t length;
	unsigned char bytes[];
} data;

typedef struct
{
	int64_t owners;
	data png;
} image;

static const char *selectors[] = { "", "sharedApplication", "alloc", "initWithData:", "setApplicationIconImage:", "applicationIconImage", "release" };
enum { sharedApplication = 1, alloc, initWithData, setApplicationIconImage, applicationIconImage, release };
static char application_class, image_class, application;
static image *icon;

void *objc_getClass(const char *name)
{
	return !strcmp(name, "NSApplication") ? &application_class : !strcmp(name, "NSImage") ? &image_class : NULL;
}

void *sel_registerName(const char *name)
{
	for (intptr_t i = sharedApplication; i <= release; i++)
		if (!strcmp(name, selectors[i]))
			return (void *)i;
	return NULL;
}

void *objc_msgSend(void *receiver, intptr_t selector, data *argument)
{
	static const unsigned char png[] = { 0x89, 'P', 'N', 'G', '\r', '\n', 0x1a, '\n' };
	image *object = receiver;
	switch (selector)
	{
	case sharedApplication:
		return receiver == &application_class ? &application : NULL;
	case alloc:
		return receiver == &image_class ? malloc(1) : NULL;
	case initWithData:
		free(receiver);
		if (argument->length < 8 || memcmp(argument->bytes, png, 8))
			return NULL;
		object = malloc(sizeof(image) + argument->length);
		object->owners = 1;
		memcpy(&object->png, argument, sizeof(data) + argument->length);
		return object;
	case setApplicationIconImage:
		if (argument)
			((image *)argument)->owners++;
		objc_msgSend(icon, release, NULL);
		icon = (image *)argument;
		return NULL;
	case applicationIconImage:
		return icon;
	case release:
		if (object && !--object->owners)
			free(object);
		return NULL;
	}
	return NULL;
}
