/*
 * Shows the current workspace, the recent workspaces and the solution folder assignments kept by
 * one WorkspaceService, and lets the user change them with a folder picker, a double-click on a
 * recent entry or a button for each solution. Every change goes through the service first and then
 * calls Refresh, which rebuilds all three displays from the service's settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalsaLix.Desktop.Services;

namespace RalsaLix.Desktop
{
    public partial class MainWindow : Window
    {
        private readonly WorkspaceService _workspaceService = new();

        public MainWindow()
        {
            InitializeComponent();
            Refresh();
        }

        private void Refresh()
        {
            var settings = _workspaceService.Settings;
            CurrentWorkspaceText.Text = settings.CurrentWorkspace;
            // ToList gives each control a new collection on every refresh, so the lists show the
            // settings as they are now.
            RecentList.ItemsSource = settings.RecentWorkspaces.ToList();
            SolutionList.ItemsSource = settings.SolutionFolders.Keys
                .Select(name => new KeyValuePair<string, string>(name, _workspaceService.GetSolutionFolder(name)))
                .ToList();
        }

        private void OpenWorkspace(string path)
        {
            _workspaceService.SetCurrentWorkspace(path);
            // The service can leave the current workspace unchanged, for example for a whitespace
            // path, so the public structure is only created when the switch took effect.
            if (_workspaceService.Settings.CurrentWorkspace == path)
            {
                _workspaceService.EnsurePublicStructure(path);
            }
            Refresh();
        }

        private void SelectWorkspace_Click(object sender, RoutedEventArgs e)
        {
            var folder = _workspaceService.SelectFolder(null);
            if (folder != null)
            {
                OpenWorkspace(folder);
            }
        }

        private void RecentList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (RecentList.SelectedItem is string path)
            {
                OpenWorkspace(path);
            }
        }

        private void SolutionFolder_Click(object sender, RoutedEventArgs e)
        {
            var name = (string)((Button)sender).Tag;
            var folder = _workspaceService.SelectFolder(_workspaceService.GetSolutionFolder(name));
            if (folder != null)
            {
                _workspaceService.SetSolutionFolder(name, folder);
                Refresh();
            }
        }
    }
}
