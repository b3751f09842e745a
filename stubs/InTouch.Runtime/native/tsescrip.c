/* Stand-in for the runtime's terminal-session library tsescrip.dll. A session is remote when
 * SSH_CLIENT or SSH_CONNECTION is set; its client is the first word of that value. */
#include "store.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static const char *remote_client(void)
{
    const char *client = getenv("SSH_CLIENT");
    if (!client || !*client)
        client = getenv("SSH_CONNECTION");
    return client && *client ? client : NULL;
}

/* The client's node name: the remote client, else this node. */
EXPORT const char *TseGetClientNodeName(void)
{
    static char name[256];
    const char *client = remote_client();
    if (client)
        snprintf(name, sizeof name, "%.*s", (int)strcspn(client, " "), client);
    else if (gethostname(name, sizeof name) != 0)
        name[0] = 0;
    return name;
}

/* The client id: 0 on the console, else the client's port, the second word of the value,
 * which tells one connection of a client from another. */
EXPORT const char *TseGetClientId(void)
{
    static char id[32];
    const char *client = remote_client();
    const char *port = client ? strchr(client, ' ') : NULL;
    snprintf(id, sizeof id, "%ld", port ? atol(port + 1) : 0L);
    return id;
}

EXPORT int TseQueryRunningOnClient(void)
{
    return remote_client() != NULL;
}

EXPORT int TseQueryRunningOnConsole(void)
{
    return remote_client() == NULL;
}
