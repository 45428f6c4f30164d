// The plain stand-in of the native host: the error numbers its library service glue reports. The
// numbers are the stand-in's own, but for MI_ERR_GENERAL.

public enum e_mb_error
{
    mb_e_general_error = 1
}

public enum e_mb_error_other_resource_id
{
    mb_strid_wfs_no_getcapabilities = 1
}

public enum MIBASE_ERRORS
{
    MI_ERR_GENERAL = 4
}

public enum MIERRS
{
    MIE_ALLOC_FAILED = 1
}
