/*
 * Attribute holding a menu name, set once in the constructor and read back through menuName.
 */
using System;

namespace Nostalgia
{
    public sealed class AddTileMenu : Attribute
    {
        private string _MenuName;

        public AddTileMenu(string menuName)
        {
            _MenuName = menuName;
        }

        public string menuName
        {
            get { return _MenuName; }
        }
    }
}
