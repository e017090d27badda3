/// <summary>
/// Names four request methods, Post, Get, Put and Delete, with Post as zero and the default.
/// </summary>
public enum ActionMethodEnum 
{
    Post,
    Get,
    Put,
    Delete
}
