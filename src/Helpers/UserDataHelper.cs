/*
 * Persists a small string dictionary of user settings, such as the access token and the current
 * company or site, as indented JSON next to the executable. Every read loads the whole file again
 * and every update loads, changes one key and rewrites the file, so nothing is cached in memory.
 * Read, save and delete errors are printed to the console instead of thrown.
 */
using IxriNia.Models;
using System.Text.Json;

namespace IxriNia.Helpers
{
    public static class UserDataHelper
    {
        /// <summary>
        /// The base directory of the running application, so the file sits beside the program
        /// rather than in a per-user folder.
        /// </summary>
        private static readonly string AppDataPath = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string UserDataFile = Path.Combine(AppDataPath, "EvlatixData.json");

        public static async Task SaveUserDataAsync(UserData userData)
        {
            try
            {
                if (!Directory.Exists(AppDataPath))
                {
                    Directory.CreateDirectory(AppDataPath);
                }

                var jsonString = JsonSerializer.Serialize(userData, new JsonSerializerOptions { WriteIndented = true });
                await File.WriteAllTextAsync(UserDataFile, jsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error saving user data: {ex.Message}");
            }
        }

        public static async Task<UserData?> LoadUserDataAsync()
        {
            try
            {
                // A missing file is treated as empty settings, so reads before login return empty
                // strings.
                if (!File.Exists(UserDataFile))
                {
                    return new UserData();
                }

                var jsonString = await File.ReadAllTextAsync(UserDataFile);
                return JsonSerializer.Deserialize<UserData>(jsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error loading user data: {ex.Message}");
                return new UserData();
            }
        }

        public static async Task UpdateUserDataAsync(string key, string value)
        {
            var userData = await LoadUserDataAsync();          
            // Assigning by key adds the key or overwrites its old value.
            userData.Data[key] = value;

            await SaveUserDataAsync(userData);
        }

        public static async Task<string> GetUserDataAsync(string key)
        {
            var userData = await LoadUserDataAsync();

            return userData.Data.TryGetValue(key, out string? value) ? value : "";
        }

        public static async Task DeleteUserDataAsync()
        {
            try
            {
                if (File.Exists(UserDataFile))
                {
                    File.Delete(UserDataFile);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error deleting user data: {ex.Message}");
            }
        }

        public static bool UserDataExists()
        {
            return File.Exists(UserDataFile);
        }
    }
}
