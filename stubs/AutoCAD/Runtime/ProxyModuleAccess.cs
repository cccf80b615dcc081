// Stand-in for the host's API: lets the stand-in of the add-in's proxy module (stubs/SPDSExtProxy) fill in the
// entity hooks (drawing, plane, transform, file reading) like the stand-in's own entity types. Not the real host.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SPDSExtProxy")]
