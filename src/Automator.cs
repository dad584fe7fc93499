/*
 * Holds references to generated data assets and runs an external Ruby script that downloads fresh
 * data for them. FetchAirtableData starts the script from the current working directory, blocks
 * until it exits and logs its output to the Unity console.
 */
using System.Diagnostics;
using UnityEngine;
using IO = System.IO;

public class Automator : ScriptableObject {
    [Tooltip("The AssetList.asset file that is generated from Airtable")]
    [SerializeField]
    public AssetList assetList;

    [Tooltip("Wire up the RecipesBook.asset file here (You can find it in /Assets/Data)")]
    [SerializeField]
    public RecipeBook recipeBook;

    [Tooltip("The SnapChannelList.asset file that is generated from Airtable")]
    [SerializeField]
    public SnapChannelList snapChannelList;

    [SerializeField, HideInInspector]
    public string lastFetchedTimeString = string.Empty;
    [SerializeField, HideInInspector]
    public string lastGeneratedTimeString = string.Empty;

    public void FetchAirtableData() {
        string cwd = IO.Directory.GetCurrentDirectory ();
        string compilerPath = cwd + "/scripts/airtable_compiler";
        // The script path is wrapped in double quotes, with inner quotes escaped, so a path with
        // spaces stays one argument; for a working directory of /My Game the arguments become "/My
        // Game/scripts/airtable_compiler" --download.
        ProcessStartInfo start = new ProcessStartInfo("ruby"){
            Arguments = "\"" + compilerPath.Replace("\"", "\\\"") + "\" --download",
            RedirectStandardInput = true,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        Process p = new Process () {
            StartInfo = start
        };

        p.Start ();
        // Stderr is read alongside stdout, so a script that fills either pipe first can't block.
        var errorTask = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEnd();
        var error = errorTask.Result;
        p.WaitForExit ();

        // On a zero exit code only standard output is logged; otherwise stdout and stderr are
        // joined into one error message.
        if (p.ExitCode == 0) {
            UnityEngine.Debug.Log (output);
        } else {
            UnityEngine.Debug.LogError (output + error);
        }
    }
}
