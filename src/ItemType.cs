using System.Collections.Generic;
using Bentley.DgnPlatformNET.Elements;

namespace milavan.BIMDesign.ItemType
{
    /// <summary>The communication project's item type on a placed element: Code, Name and Angle.</summary>
    public class CommunicationPrjItemType
    {
        private readonly Element element;
        public string Code, Name, Angle;

        /// <summary>Reads the values that the element already carries, if any.</summary>
        public CommunicationPrjItemType(Element element)
        {
            this.element = element;
            if (element.ItemType != null)
            {
                Code = element.ItemType["Code"];
                Name = element.ItemType["Name"];
                Angle = element.ItemType["Angle"];
            }
        }

        public void Attach()
        {
            element.ItemType = new Dictionary<string, string> { { "Code", Code }, { "Name", Name }, { "Angle", Angle } };
        }

        public void Detach()
        {
            element.ItemType = null;
        }
    }
}
