/*
 * A serializable holder for an integer ErrorCode and a SerialNum string.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
[System.Serializable]
public class Auth {
    public int ErrorCode { get; set; }
    public string SerialNum { get; set; }
    public Auth() { }
}
