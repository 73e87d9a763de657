
/*
 * Holds a display name and a value for one device choice in a list.
 */
namespace FenneNex.live {
    class DeviceItem {
        private string _name;
        private string _value;

        public string name { get => _name; set => _name = value; }
        public string value { get => _value; set => _value = value; }
    }
}
