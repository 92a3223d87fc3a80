// The stand-ins' state that no game code reads (drawn meshes, buffer data, pixels) is open to the tests.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
