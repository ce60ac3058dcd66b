# Stand-in for the menu script that is installed beside the exe; the build copies it there.
param([string]$InitialAction)
