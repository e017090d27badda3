/// <summary>
/// Deployment check result: OK is 0, and nonzero values name undeployed or misplaced units.
/// </summary>
public enum DeploymentActionValidation
{
    OK = 0,
    UNDEPLOYED_UNITS = 1,
    MISPLACED_UNITS = 2
}
