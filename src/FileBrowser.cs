/*
 * Helper methods over app isolated storage and the phone file system reached through
 * WP7RootToolsSDK. One copies a bundled placeholder mp3 into isolated storage and another deletes
 * every root-level file there. GetFilesWithTypeXFromFolder walks a folder tree and collects the
 * files whose path matches an extension. DeleteFile removes a file and drops
 * MainViewModel.deletePicture from the shared FileBrowserData picture list. GetLastPlayedImagePath
 * reads a background image path from the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WP7RootToolsSDK;
using System.Windows.Resources;
using System.Windows;
using System.IO.IsolatedStorage;
using MPAtool2.Data;
using MPAtool2.ViewModel;

namespace MPAtool2
{
    public class FileBrowser
    {
        public void CopyMp3DummyToIsolatedStorage()
        {
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Each name is copied only when absent, so repeated calls never overwrite an
                // existing copy.
                string[] files = new[] { "dummy.mp3" };

                foreach (var file in files)
                {
                    if (!isoStore.FileExists(file))
                    {

                        // The packaged resource sits under Media/ with the same file name that is
                        // used in isolated storage.
                        string resFileName = "Media/" + file;

                        StreamResourceInfo sri = Application.GetResourceStream(new Uri(resFileName, UriKind.Relative));

                        using (var fileStream = isoStore.CreateFile(file))
                        {
                            const int bufferSize = 4096;
                            var buffer = new byte[bufferSize];
                            int length;
                            // Copies in 4096-byte chunks until Read returns 0 at the end of the
                            // resource stream.
                            while ((length = sri.Stream.Read(buffer, 0, bufferSize)) > 0)
                            {
                                fileStream.Write(buffer, 0, length);
                            }
                        }
                        sri.Stream.Close();
                    }
                }
            }
        }

        public void ClearIsolatedStorage()
        {
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // GetFileNames lists only files in the store root, so subdirectories and their
                // contents are left in place.
                string[] filesToDelete = isoStore.GetFileNames();


                foreach (var file in filesToDelete)
                {
                    if (isoStore.FileExists(file))
                    {
                      isoStore.DeleteFile(file);
                    }
                    
                    
                }
            }
          
        }


      
        /// <summary>
        /// Depth-first recursion: files in subfolders are appended after being collected by the
        /// recursive call. The match is a substring test on the full path, so ".jpg" also matches
        /// "x.jpg.bak", and an empty extension matches every file.
        /// </summary>
        public List<FileSystemEntry> GetFilesWithTypeXFromFolder(Folder folder, string _extension)
        {
           List<FileSystemEntry> foundFiles = new List<FileSystemEntry>();
       
            foreach(FileSystemEntry item in folder.GetSubItems())
            {
                if (item.IsFolder)
                {
                    Folder subFolder = FileSystem.GetFolder(item.Path);

                    List<FileSystemEntry> filesInSubFolder = GetFilesWithTypeXFromFolder(subFolder, _extension);

                    foreach (FileSystemEntry file in filesInSubFolder)
                    {
                        foundFiles.Add(file);
                    }


                }
                else
                {
                    if (item.Path.Contains(_extension))
                    {
                       foundFiles.Add(item);
                    }
                }
            }

            return foundFiles;
           
        }

     
         

        public void DeleteFile(string path)
        {

             // When the path does not exist, nothing is deleted and the picture list is left as it
             // is.
             if (FileSystem.FileExists(path))
                {
                    FileSystem.DeleteFile(path);
                    // After the file is deleted, the entry held in MainViewModel.deletePicture is
                    // removed from the shared list. That property must already be set, as
                    // DeletePage does before deleting.
                    FileBrowserData fileBrowser = Application.Current.Resources["FileBrowserDataSource"] as FileBrowserData;
                    MainViewModel vm = Application.Current.Resources["MainViewModelDataSource"] as MainViewModel;
                    fileBrowser.PictureList.Remove(vm.deletePicture);
                    
                }
         
        }


        public string GetLastPlayedImagePath()
        {
            // Reads the string value BackgroundImagePath under this key in HKEY_CURRENT_USER.
            string registryLastPlayedImageKey = "Software\\Microsoft\\Zune\\MusicVideoHub";
            string imageValueName = "BackgroundImagePath";

            return Registry.GetStringValue(RegistryHyve.HKEY_CURRENT_USER, registryLastPlayedImageKey, imageValueName);

        }



    }
}
