// Starts the .NET app; runMain keeps the runtime alive for the page's event handlers.
import { dotnet } from './_framework/dotnet.js';
const { runMain } = await dotnet.create();
await runMain();
