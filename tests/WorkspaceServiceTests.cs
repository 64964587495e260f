/*
 * Tests WorkspaceService against its real settings file. Each test starts with that file deleted
 * and a fresh temporary root folder, drives one service instance, and then usually builds a second
 * instance to prove the values were saved and read back. The tests cover the order and cap of the
 * recent list, rejected paths, the solution folder fallback, the public index file and recovery
 * from a null or broken settings file.
 */
using System;
using System.IO;
using RalsaLix.Desktop.Services;
using Xunit;

namespace RalsaLix.Desktop.Tests;

// The settings file is the service's own, so .ci/run points XDG_CONFIG_HOME at a fresh folder.
public class WorkspaceServiceTests : IDisposable
{
    private static readonly string SettingsPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalsaLix", "settings.json");

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temporary root, which
    /// Dispose removes recursively.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory().FullName;

    public WorkspaceServiceTests()
    {
        if (File.Exists(SettingsPath)) File.Delete(SettingsPath);
    }

    public void Dispose() => Directory.Delete(_root, true);

    [Fact]
    public void SetCurrentWorkspace_CreatesFolderAndKeepsItFirstAfterReload()
    {
        var path = Path.Combine(_root, "new");

        new WorkspaceService().SetCurrentWorkspace(path);

        Assert.True(Directory.Exists(path));
        var settings = new WorkspaceService().Settings;
        Assert.Equal(path, settings.CurrentWorkspace);
        Assert.Equal(path, settings.RecentWorkspaces[0]);
    }

    [Fact]
    public void SetCurrentWorkspace_MovesAnEarlierOneToTheFrontAndKeepsTen()
    {
        var service = new WorkspaceService();
        // Eleven paths, 0 to 10, leave the list as 10 down to 1, with 0 dropped. Choosing 5 again
        // gives 5,10,9,8,7,6,4,3,2,1, so 1 is last.
        for (var i = 0; i <= 10; i++)
        {
            service.SetCurrentWorkspace(Path.Combine(_root, i.ToString()));
        }
        service.SetCurrentWorkspace(Path.Combine(_root, "5"));

        var recent = new WorkspaceService().Settings.RecentWorkspaces;
        Assert.Equal(10, recent.Count);
        Assert.Equal(Path.Combine(_root, "5"), recent[0]);
        Assert.Single(recent, Path.Combine(_root, "5"));
        Assert.DoesNotContain(Path.Combine(_root, "0"), recent);
        Assert.Equal(Path.Combine(_root, "1"), recent[9]);
    }

    [Fact]
    public void SetCurrentWorkspace_IgnoresAWhitespacePathOrOneItCannotCreate()
    {
        var file = Path.Combine(_root, "file");
        File.WriteAllText(file, "");
        // A blank path and a path beneath a regular file, which cannot become a folder, must both
        // leave _root as the only saved workspace.
        foreach (var path in new[] { "  ", Path.Combine(file, "sub") })
        {
            var service = new WorkspaceService();
            service.SetCurrentWorkspace(_root);

            service.SetCurrentWorkspace(path);

            Assert.Equal(_root, service.Settings.CurrentWorkspace);
            var settings = new WorkspaceService().Settings;
            Assert.Equal(_root, settings.CurrentWorkspace);
            // Setting _root again in the second pass must not add a duplicate.
            Assert.Equal(new[] { _root }, settings.RecentWorkspaces);
        }
    }

    [Fact]
    public void SolutionFolder_IsKeptAndAnUnknownNameFallsBackToTheCurrentWorkspace()
    {
        var service = new WorkspaceService();
        service.SetCurrentWorkspace(_root);
        service.SetSolutionFolder("agent-sovetrust", "/agent");

        var reloaded = new WorkspaceService();
        Assert.Equal("/agent", reloaded.GetSolutionFolder("agent-sovetrust"));
        Assert.Equal(_root, reloaded.GetSolutionFolder("unknown"));
    }

    [Fact]
    public void EnsurePublicStructure_WritesIndexOnceAndKeepsAnExistingOne()
    {
        var index = Path.Combine(_root, "public", "index.html");
        var service = new WorkspaceService();

        service.EnsurePublicStructure(_root);
        Assert.Contains("New Solution", File.ReadAllText(index));

        File.WriteAllText(index, "mine");
        service.EnsurePublicStructure(_root);
        Assert.Equal("mine", File.ReadAllText(index));
    }

    [Theory]
    [InlineData("null")]
    [InlineData("not json")]
    public void Load_GivesDefaultsForNullOrBrokenJson(string json)
    {
        // Saving once first makes sure the settings folder exists before the raw text is written
        // over the file.
        new WorkspaceService().SetCurrentWorkspace(_root);
        File.WriteAllText(SettingsPath, json);

        var service = new WorkspaceService();
        var settings = service.Settings;

        var defaults = new WorkspaceSettings();
        Assert.Equal(defaults.CurrentWorkspace, settings.CurrentWorkspace);
        Assert.Empty(settings.RecentWorkspaces);
        Assert.Equal(defaults.SolutionFolders, settings.SolutionFolders);

        service.SetCurrentWorkspace(_root);
        // For unparseable text the test expects the broken file to be kept as a .bak copy once
        // settings are saved again; for the literal null no backup is checked.
        if (json != "null") Assert.Equal(json, File.ReadAllText(SettingsPath + ".bak"));
    }
}
