/*
 * Data classes for XmlSerializer describing one chapter. VNStageData is the root element, with its
 * fields as child elements. Its items array is written as an items element holding one VNItem
 * element per entry, each with its fields as attributes and its text as Value.
 */
using System.Xml.Serialization;
 
[System.Xml.Serialization.XmlRootAttribute("VNStageData")]
public class VNStageData {
    
    public int Chapter;
    
    public string Title;
    
    public string ChapterName;
    
    public string Background;
    
    public string BGM;

    [System.Xml.Serialization.XmlArrayAttribute("items")]
    public VNItem[] items;
    
    public int NextChapter;
}

[System.Xml.Serialization.XmlTypeAttribute("VNItem")]
public class VNItem
{

	[System.Xml.Serialization.XmlAttributeAttribute("id")]
	public int id;

	[System.Xml.Serialization.XmlAttributeAttribute("pos")]
	public int pos;

	[System.Xml.Serialization.XmlAttributeAttribute("size")]
	public float size;

	[System.Xml.Serialization.XmlAttributeAttribute("speed")]
	public float speed;

	[System.Xml.Serialization.XmlAttributeAttribute("transition")]
	public string transition;

	[System.Xml.Serialization.XmlAttributeAttribute("name")]
	public string name;

	[System.Xml.Serialization.XmlAttributeAttribute("autonext")]
	public float autonext;

	[System.Xml.Serialization.XmlAttributeAttribute("posX")]
	public float posX;

	[System.Xml.Serialization.XmlAttributeAttribute("posY")]
	public float posY;

	[System.Xml.Serialization.XmlAttributeAttribute("fade")]
	public bool fade;

	/// <summary>
	/// The initializer keeps "0" when the attribute is absent, because XmlSerializer then leaves
	/// the field untouched.
	/// </summary>
	[System.Xml.Serialization.XmlAttributeAttribute("variable1")]
	public string variable1 = "0";

	[System.Xml.Serialization.XmlTextAttribute()]
	public string Value;
}
