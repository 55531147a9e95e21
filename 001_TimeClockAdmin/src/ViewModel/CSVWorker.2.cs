/*
 * Moves device users between the application's user list and a CSV file picked through a Windows
 * file dialog. Import reads the file with CsvReader, checks the first row against HEADER, then
 * turns each later row into a DeviceUserModel. Export builds a CsvFile with the same eight columns
 * in the same order and writes it with CsvWriter. Both use ASCII encoding. Both pack palm and
 * fingerprint data into one column each by joining the pieces with SPLITER, so a change to either
 * method must be matched in the other.
 */
using ElencySolutions.CsvHelper;
using Galderex.Devices.ZK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using TimeClock;

namespace TimeClockAdmin.ViewModel
{
    public static class CSVWorker
    {
        /// <summary>
        /// Import rejoins the first eight header cells with commas and compares them to this exact
        /// text, and Export writes these names as headers, so renaming or reordering a column
        /// breaks files written earlier.
        /// </summary>
        public const string HEADER = "User ID,Name,Access Level,Password,Card Number,Face,Palm,Fingerprints";
        /// <summary>
        /// Separates multiple palm or fingerprint templates inside one CSV cell; a template that
        /// itself contains this text would split into extra pieces on import.
        /// </summary>
        public const string SPLITER = "%MX%MX%";
        /// <summary>
        /// Returns an empty list when the dialog is cancelled. Any bad row throws, so the caller
        /// gets either every row or an exception and no list.
        /// </summary>
        public static Model.DeviceUserModelList Import()
        {
            var retVal = new Model.DeviceUserModelList();
            var ofd = new Microsoft.Win32.OpenFileDialog()
            {
                DefaultExt = "csv",
                Filter = "CSV Files (*.csv)|*.csv|All files (*.*)|*.*",
                FilterIndex = 1
            };
            var result = ofd.ShowDialog();
            if (result == true)
            {
                using var rdr = new CsvReader(ofd.OpenFile(), Encoding.ASCII);
                ValidateHeader(rdr);
                while (rdr.ReadNextRecord())
                {
                    var u = new TimeClockAdmin.Model.DeviceUserModel();
                    var id = rdr.Fields[0];
                    u.Name = rdr.Fields[1].Trim();
                    // Access Level must parse as an integer; a blank or text value aborts the
                    // whole import.
                    if (!Int32.TryParse(rdr.Fields[2], out var privilege))
                        throw new ImportExportException("Invalid Access Level value");
                    var password = rdr.Fields[3];
                    long? cardNumber = null;
                    // A card number of 0, which Export writes for users without a card, becomes
                    // null, and so does an unparsable value.
                    if (Int64.TryParse(rdr.Fields[4], out var c))
                        if (c != 0) cardNumber = c;
                    u.DeviceUser.Face = rdr.Fields[5];
                    if (String.IsNullOrEmpty(rdr.Fields[6]))
                    {
                        // An empty palm cell becomes six null entries rather than an empty array.
                        u.DeviceUser.Palm = new string[6];
                    }
                    else
                    {
                        u.DeviceUser.Palm = rdr.Fields[6].Split(SPLITER);
                    }
                    u.DeviceUser.Fingerprints = new List<ZKFingerprint>();
                    // Each piece becomes a fingerprint whose Index is its position, so Export's
                    // empty placeholders keep fingers in place. For example, "A%MX%MX%%MX%MX%B"
                    // gives indices 0, 1 and 2 with templates A, empty and B. An empty cell still
                    // splits into one empty piece, which gives one entry at index 0.
                    var fps = rdr.Fields[7].Split(SPLITER);
                    for (int i = 0; i < fps.Length; i++)
                    {
                        u.DeviceUser.Fingerprints.Add(new ZKFingerprint() { Index = i, Valid = true, Template = fps[i], Version = ZKFingerprintVer.TP10 });
                    }

                    u.ID = id;
                    u.Password = password;
                    u.CardNumber = cardNumber;
                    u.Privilege = privilege;
                    // Validation runs after all fields are set; the first invalid user stops the
                    // import with its ID and the model's error list.
                    if (u.Validate())
                    {
                        retVal.Add(u);
                    }
                    else
                    {
                        throw new Exception($"Some values are incorrect.{Environment.NewLine}User ID: {id}{Environment.NewLine}{String.Join(Environment.NewLine, u.DeviceUser.ValidationErrors)}");
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Marks the reader as having a header, consumes the first record and requires its first
        /// eight cells to match HEADER; columns past the eighth are not checked. The returned last
        /// index comes from the reader's field count.
        /// </summary>
        private static int ValidateHeader(CsvReader reader)
        {
            reader.HasHeaderRow = true;
            reader.ReadNextRecord();
            if (!reader.FieldCount.HasValue) throw new ImportExportException("Invalid header.");
            var lastIndex = reader.FieldCount.Value - 1;
            var headerStr = $"{reader.Fields[0]},{reader.Fields[1]},{reader.Fields[2]},{reader.Fields[3]},{reader.Fields[4]},{reader.Fields[5]},{reader.Fields[6]},{reader.Fields[7]}";
            if (!headerStr.Equals(HEADER)) throw new ImportExportException("Invalid header.");
            return lastIndex;
        }
        public static void Export(Model.DeviceUserModelList users)
        {
            // Throws before any dialog opens when there is nothing to write.
            if (users == null || users.Count == 0) throw new ImportExportException("There are no users to export");
            var sfd = new Microsoft.Win32.SaveFileDialog()
            {
                DefaultExt = "csv",
                Filter = "CSV Files (*.csv)|*.csv|All files (*.*)|*.*",
                FilterIndex = 1
            };
            var result = sfd.ShowDialog();
            if (result == true)
            {
                CsvFile obj = new();
                obj.Headers.AddRange(HEADER.Split(','));
                foreach (var user in users)
                {
                    CsvRecord rec = new();
                    rec.Fields.Add(user.ID.ToString());
                    rec.Fields.Add(user.Name);
                    rec.Fields.Add(user.Privilege.ToString());
                    rec.Fields.Add($"{user.Password ?? ""}");
                    // A missing card number is written as 0, which Import reads back as no card.
                    rec.Fields.Add($"{user.CardNumber ?? 0}");
                    rec.Fields.Add($"{user.DeviceUser.Face ?? ""}");
                    if (user.DeviceUser.Palm != null)
                    {
                        rec.Fields.Add(String.Join(SPLITER, user.DeviceUser.Palm));
                    }
                    else
                    {
                        rec.Fields.Add($"");
                    }
                    var fps = "";
                    // Fingerprints are written only as templates joined by SPLITER, each at its
                    // finger's position (empty for a finger with none), since Import takes the
                    // position as the index; validity and version are not written, and Import
                    // sets them again.
                    var slots = user.DeviceUser.Fingerprints.Select(f => f.Index + 1).DefaultIfEmpty(0).Max();
                    for (int i = 0; i < slots; i++)
                    {
                        fps += user.DeviceUser.Fingerprints.FirstOrDefault(f => f.Index == i)?.Template;
                        // The separator goes only between positions, so the cell has no trailing
                        // SPLITER.
                        if (i < slots - 1) fps += SPLITER;
                    }
                    rec.Fields.Add($"{fps}");

                    obj.Records.Add(rec);
                }
                using (CsvWriter wrtr = new())
                {
                    // The whole file is built in memory first and then written in one call to the
                    // stream from the save dialog.
                    wrtr.WriteCsv(obj, sfd.OpenFile(), Encoding.ASCII);
                }
            }
        }
    }
}
