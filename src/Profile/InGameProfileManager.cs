using System.Collections.Generic;

namespace SellaRo.Assets.Scripts.Client.Profile
{
    /// <summary>A part of the game that can be measured while it runs; the profile panel switches it on and off.</summary>
    public class InGameProfileModule
    {
        public InGameProfileModule(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool SwitchedOn { get; set; }
    }

    /// <summary>The in-game profiling modules, listed in the order the profile panel shows them.</summary>
    public class InGameProfileManager
    {
        public static InGameProfileManager Instance { get; } = new InGameProfileManager();

        public List<InGameProfileModule> ProfileModules { get; } = new List<InGameProfileModule>();
    }
}
