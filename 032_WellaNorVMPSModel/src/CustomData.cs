namespace WellaNor.VMPS.Model
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlType(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class CustomDataType
	{
		private CustomData[] dataField;

		[System.Xml.Serialization.XmlElementAttribute("Data")]
		public CustomData[] Data
		{
			get { return this.dataField; }
			set { this.dataField = value; }
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlType(AnonymousType = true)]
	public class CustomData
	{

		private string nameField;

		private string descriptionField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Name
		{
			get { return this.nameField; }
			set { this.nameField = value; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Description
		{
			get { return this.descriptionField; }
			set { this.descriptionField = value; }
		}
	}
}
