/*
 * Names the "labels" repository; XmlTag doubles as the repository file name, which LabelTranslator
 * reads as CSV text.
 */
using UnityEngine;



[global::IsUpdatedViaParse]
public class LabelCsvForParse : XmlGameEntity
{
    public LabelCsvForParse()
    {
    }

    public override string XmlTag
    {
        get
        {
            return "labels";
        }
    }

    public override string XmlRepositoryFile
    {
        get
        {
            return XmlTag;
        }
    }

}
