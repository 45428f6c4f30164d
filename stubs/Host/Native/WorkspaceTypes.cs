// The plain stand-in of the native host: the error subsystem a workspace file's error is reported
// under. The number is the stand-in's own.

public enum e_error
{
    E_FC = 4
}
