/* Stand-in for the game's native TinyInflater plug-in: inflates zlib or raw deflate streams through zlib. */
#include <stdlib.h>
#include <string.h>
#include <zlib.h>

enum {
	STATUS_BAD_PARAM = -3,
	STATUS_ADLER32_MISMATCH = -2,
	STATUS_FAILED = -1,
	STATUS_DONE = 0,
	STATUS_NEEDS_MORE_INPUT = 1,
	STATUS_HAS_MORE_OUTPUT = 2
};

/* bool parameters and results cross as 4-byte integers (the default bool marshalling). */
typedef int (*FillInputBufferCallback)(unsigned char *buffer, int bytesToFill, void *objectHandle, int *bytesAvailable, int *hasMoreInput);
typedef void (*LogCallback)(const char *message, void *objectHandle);
typedef int (*OutputBufferReadyCallback)(unsigned char *buffer, int bytesAvailable, void *objectHandle);

typedef struct {
	z_stream stream;
	unsigned char *in;
	unsigned char *out;
	int inSize;
	int outSize;
	int hasMoreInput;
	int status;
	FillInputBufferCallback fill;
	OutputBufferReadyCallback outputReady;
	LogCallback log;
	void *objectHandle;
} InflaterState;

static int fail(InflaterState *state, int status, const char *message)
{
	if (state->log != NULL)
		state->log(message, state->objectHandle);
	state->status = status;
	return status;
}

void InitLibrary_TinyInflater(void)
{
}

InflaterState *tinfl_decompress_callback_to_callback_state_create(FillInputBufferCallback fillBufferPointer, int in_size,
	OutputBufferReadyCallback outReadyPointer, int out_size, void *object_handle, int rawStream, LogCallback logCallback)
{
	InflaterState *state;

	if (fillBufferPointer == NULL || outReadyPointer == NULL || in_size <= 0 || out_size <= 0) {
		if (logCallback != NULL)
			logCallback("bad parameter", object_handle);
		return NULL;
	}

	state = calloc(1, sizeof(InflaterState));
	if (state == NULL)
		return NULL;
	state->in = malloc(in_size);
	state->out = malloc(out_size);
	if (state->in == NULL || state->out == NULL
		|| inflateInit2(&state->stream, rawStream ? -MAX_WBITS : MAX_WBITS) != Z_OK) {
		free(state->in);
		free(state->out);
		free(state);
		return NULL;
	}
	state->inSize = in_size;
	state->outSize = out_size;
	state->hasMoreInput = 1;
	state->status = STATUS_NEEDS_MORE_INPUT;
	state->fill = fillBufferPointer;
	state->outputReady = outReadyPointer;
	state->log = logCallback;
	state->objectHandle = object_handle;
	state->stream.next_out = state->out;
	state->stream.avail_out = out_size;
	return state;
}

/* One round: takes more input when the last is used up, inflates, and hands on the output buffer
   when it is full or the stream has ended. */
int tinfl_decompress_callback_to_callback_state_step(InflaterState *state)
{
	int result, produced;

	if (state == NULL)
		return STATUS_BAD_PARAM;
	if (state->status <= 0)
		return state->status;

	if (state->stream.avail_in == 0 && state->hasMoreInput) {
		int bytesAvailable = 0, hasMoreInput = 0;
		if (!state->fill(state->in, state->inSize, state->objectHandle, &bytesAvailable, &hasMoreInput))
			return fail(state, STATUS_FAILED, "input callback failed");
		if (bytesAvailable < 0 || bytesAvailable > state->inSize)
			return fail(state, STATUS_BAD_PARAM, "input callback gave a bad size");
		state->stream.next_in = state->in;
		state->stream.avail_in = bytesAvailable;
		state->hasMoreInput = hasMoreInput;
	}

	result = inflate(&state->stream, Z_NO_FLUSH);
	if (result == Z_DATA_ERROR)
		return fail(state, state->stream.msg != NULL && strcmp(state->stream.msg, "incorrect data check") == 0
			? STATUS_ADLER32_MISMATCH : STATUS_FAILED, state->stream.msg != NULL ? state->stream.msg : "data error");
	if (result != Z_OK && result != Z_STREAM_END && result != Z_BUF_ERROR)
		return fail(state, STATUS_FAILED, state->stream.msg != NULL ? state->stream.msg : "inflate failed");

	produced = state->outSize - (int)state->stream.avail_out;
	if (result == Z_STREAM_END || state->stream.avail_out == 0) {
		if (produced > 0 && !state->outputReady(state->out, produced, state->objectHandle))
			return fail(state, STATUS_FAILED, "output callback failed");
		state->stream.next_out = state->out;
		state->stream.avail_out = state->outSize;
		state->status = result == Z_STREAM_END ? STATUS_DONE : STATUS_HAS_MORE_OUTPUT;
		return state->status;
	}

	/* Output space is left, so inflate has taken all the input it was given. */
	if (!state->hasMoreInput)
		return fail(state, STATUS_FAILED, "input ended before the end of the stream");
	state->status = STATUS_NEEDS_MORE_INPUT;
	return state->status;
}

void tinfl_decompress_callback_to_callback_state_destroy(InflaterState *state)
{
	if (state == NULL)
		return;
	inflateEnd(&state->stream);
	free(state->in);
	free(state->out);
	free(state);
}

void tinfl_decompress_callback_to_callback(FillInputBufferCallback fillBufferPointer, int in_size,
	OutputBufferReadyCallback outReadyPointer, int out_size, void *object_handle, int rawStream, LogCallback logCallback)
{
	InflaterState *state = tinfl_decompress_callback_to_callback_state_create(fillBufferPointer, in_size, outReadyPointer,
		out_size, object_handle, rawStream, logCallback);

	while (tinfl_decompress_callback_to_callback_state_step(state) > 0)
		;
	tinfl_decompress_callback_to_callback_state_destroy(state);
}
