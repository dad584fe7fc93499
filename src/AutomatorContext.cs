/// <summary>
/// Builds asset folder locations from one project root given at construction. Each Root property is
/// an absolute path under projectRoot ending in a slash, while the matching Path property is
/// project-relative, starts with "Assets/" and has no trailing slash; the two agree only when
/// projectRoot is the Assets folder itself. Sprites, Sections and Components sit under Res, while
/// Prefabs and Characters sit under Resources. For projectRoot "/game/Assets", PrefabsRoot is
/// "/game/Assets/Resources/Prefabs/" and PrefabsPath is "Assets/Resources/Prefabs";
/// GetPrefabSectionRoot("Intro") gives "/game/Assets/Resources/Prefabs/Intro" with no trailing
/// slash.
/// </summary>
public class AutomatorContext {
    private string projectRoot;
    private string resourcesDirname = "Resources";
    private string resDirname = "Res";
    private string spritesDirname = "Sprites";
    private string sectionsDirname = "Sections";
    private string prefabsDirname = "Prefabs";
    private string charactersDirname = "Characters";
    private string componentsDirname = "Components";
    public AutomatorContext(string projectRoot) {
        this.projectRoot = projectRoot;
    }

    public string ProjectRoot { get { return projectRoot; } }
    public string ResourcesRoot { get { return projectRoot + "/" + resourcesDirname + "/"; } }
    public string ResourcesPath { get { return "Assets/" + resourcesDirname; } }
    public string ResRoot { get { return projectRoot + "/" + resDirname + "/"; } }
    public string ResPath { get { return "Assets/" + resDirname; } }
    public string SpritesRoot { get { return ResRoot + spritesDirname + "/"; } }
    public string SpritesPath { get { return ResPath + "/" + spritesDirname; } }
    public string SectionsRoot { get { return ResRoot + sectionsDirname + "/"; } }
    public string SectionsPath { get { return ResPath + "/" + sectionsDirname; } }
    public string PrefabsRoot { get { return ResourcesRoot + prefabsDirname + "/"; } }
    public string PrefabsPath { get { return ResourcesPath + "/" + prefabsDirname; } }
    public string CharactersRoot { get { return ResourcesRoot + charactersDirname + "/"; } }
    public string CharactersPath { get { return ResourcesPath + "/" + charactersDirname; } }
    public string GetPrefabSectionRoot(string sectionName) { return PrefabsRoot + sectionName; }
    public string GetSectionRoot(string sectionName) { return SectionsRoot + sectionName; }
    public string ComponentsPath { get { return ResPath + "/" + componentsDirname; } }
    public string ComponentsRoot { get { return ResRoot + componentsDirname + "/"; } }
}
