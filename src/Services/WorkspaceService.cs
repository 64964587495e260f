/*
 * Keeps the desktop app's workspace settings in a JSON file under the user's application-data
 * folder. The constructor loads that file once, and each setter changes the in-memory Settings and
 * then writes the whole object back through Save. Load falls back to built-in defaults when the
 * file is absent or unreadable, and marks the unreadable case so the next Save keeps the old file
 * as a .bak copy. The service also offers a folder picker and can seed a workspace with a public
 * folder holding a placeholder page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Microsoft.Win32;

namespace RalsaLix.Desktop.Services;

public class WorkspaceSettings
{
    public string CurrentWorkspace { get; set; } = @"E:\Beltanex_Deploys\ralsalix";
    public List<string> RecentWorkspaces { get; set; } = new();
    public Dictionary<string, string> SolutionFolders { get; set; } = new()
    {
        { "code-sovetrust", @"E:\Beltanex_Deploys\ralsalix" },
        { "agent-sovetrust", @"E:\Beltanex_Deploys\agent" },
        { "router-sovetrust", @"E:\Beltanex_Deploys\router" },
        { "trust-sovetrust", @"E:\Beltanex_Deploys\trust" }
    };
}

public class WorkspaceService
{
    private static readonly string SettingsPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "RalsaLix",
        "settings.json");

    public WorkspaceSettings Settings { get; private set; }

    private bool _keepUnreadFile;

    public WorkspaceService()
    {
        Load();
    }

    public void Load()
    {
        try
        {
            if (File.Exists(SettingsPath))
            {
                var json = File.ReadAllText(SettingsPath);
                // A file holding the JSON literal null deserializes to null, so the fallback still
                // leaves Settings set.
                Settings = JsonSerializer.Deserialize<WorkspaceSettings>(json) ?? new WorkspaceSettings();
            }
            else
            {
                Settings = new WorkspaceSettings();
            }
        }
        catch
        {
            Settings = new WorkspaceSettings();
            // The file could not be read, so Save copies it aside before writing over it.
            _keepUnreadFile = true;
        }
    }

    /// <summary>
    /// Any exception in these steps ends Save without reporting it, and Settings keeps its
    /// in-memory values.
    /// </summary>
    public void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
            if (_keepUnreadFile)
            {
                File.Copy(SettingsPath, SettingsPath + ".bak", true);
                _keepUnreadFile = false;
            }
            var json = JsonSerializer.Serialize(Settings, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(SettingsPath, json);
        }
        catch
        {
        }
    }

    public string? SelectFolder(string? initialPath)
    {
        // When initialPath is null, the picker opens at the current workspace.
        var dialog = new OpenFolderDialog
        {
            Title = "RalsaLix Workspace 폴더 선택",
            InitialDirectory = initialPath ?? Settings.CurrentWorkspace
        };

        // ShowDialog returns a nullable bool, so a cancelled dialog yields null here.
        if (dialog.ShowDialog() == true)
        {
            return dialog.FolderName;
        }

        return null;
    }

    public void SetCurrentWorkspace(string path)
    {
        // An empty or whitespace path returns before anything changes. A path that cannot be
        // created makes CreateDirectory throw, so the method returns there and nothing changes.
        if (string.IsNullOrWhiteSpace(path)) return;
        if (!Directory.Exists(path))
        {
            try { Directory.CreateDirectory(path); }
            catch { return; }
        }

        Settings.CurrentWorkspace = path;
        // Removing first keeps each path listed once, so reselecting a listed path only moves it
        // to the front.
        Settings.RecentWorkspaces.Remove(path);
        Settings.RecentWorkspaces.Insert(0, path);
        // Example: with 10 entries, inserting a new path makes 11, and the range keeps the first
        // 10, which drops the oldest.
        if (Settings.RecentWorkspaces.Count > 10)
        {
            Settings.RecentWorkspaces = Settings.RecentWorkspaces.GetRange(0, 10);
        }
        Save();
    }

    public void SetSolutionFolder(string solutionName, string path)
    {
        Settings.SolutionFolders[solutionName] = path;
        Save();
    }

    /// <summary>
    /// Solution names with no entry resolve to the current workspace.
    /// </summary>
    public string GetSolutionFolder(string solutionName)
    {
        return Settings.SolutionFolders.TryGetValue(solutionName, out var path) 
            ? path 
            : Settings.CurrentWorkspace;
    }

    public void EnsurePublicStructure(string workspacePath)
    {
        var publicPath = Path.Combine(workspacePath, "public");
        Directory.CreateDirectory(publicPath);
        
        var indexPath = Path.Combine(publicPath, "index.html");
        // An existing index.html is never overwritten.
        if (!File.Exists(indexPath))
        {
            File.WriteAllText(indexPath, "<!doctype html><html><body>New Solution</body></html>");
        }
    }
}
