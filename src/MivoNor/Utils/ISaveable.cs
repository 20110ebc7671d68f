using System.Collections.Generic;

namespace MivoNor.Utils {
	// What SaveManager needs of each saved object: its key in the save and its own data.
	internal interface ISaveable {
		string UUID { get; }
		Dictionary<string, string> Save();
		void Load(Dictionary<string, string> data);
	}
}
