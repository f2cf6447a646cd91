using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ObsaTra
{
    /// <summary>
    /// Helpers shared by the windows.
    /// </summary>
    public static class Fun
    {
        /// <summary>
        /// Encrypts with the app's key (AppsVariables.ApiAuthorizationCode) and returns Base64 text.
        /// </summary>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] data = Encoding.UTF8.GetBytes(toEncrypt);
            using (var des = CreateCipher(AppsVariables.ApiAuthorizationCode, useHashing))
            using (var encryptor = des.CreateEncryptor())
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// Reverses Encrypt when given the same key and useHashing.
        /// </summary>
        public static string Decrypt(string cipherString, bool useHashing, string key)
        {
            byte[] data = Convert.FromBase64String(cipherString);
            using (var des = CreateCipher(key, useHashing))
            using (var decryptor = des.CreateDecryptor())
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// Triple DES keyed with the key's MD5 hash when useHashing, else with the key's own bytes.
        /// </summary>
        private static TripleDES CreateCipher(string key, bool useHashing)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            if (useHashing)
                using (var md5 = MD5.Create())
                    keyBytes = md5.ComputeHash(keyBytes);

            var des = TripleDES.Create();
            des.Key = keyBytes;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }

        /// <summary>
        /// A small alert window. Its one button sets DialogResult true; closing it otherwise makes
        /// ShowDialog return false.
        /// </summary>
        public static Window Alert(string title, string message, string buttonText)
        {
            var alert = new Window
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            var button = new Button { Content = buttonText, MinWidth = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            button.Click += (sender, e) => alert.DialogResult = true;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 360, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(button);
            alert.Content = panel;
            return alert;
        }
    }
}
