/*
 * Entity data subtype carrying one text localization key, which stays null because the constructor
 * sets nothing.
 */
namespace Photon.MmoDemo.Common
{
    public class FireableTextItemData : EntityData
    {
        private string _textLocalizationKey;

        public string TextLocalizationKey
        {
            get { return _textLocalizationKey; }
            set { _textLocalizationKey = value; }
        }

        public FireableTextItemData()
        {
        }
    }
}
