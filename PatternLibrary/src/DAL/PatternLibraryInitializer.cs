/*
 * Fills a newly created Entity Framework database with one sample account and every object that
 * hangs off it, so the application has data to show on first run. Seed builds an in-memory object
 * graph before saving. A User owns two Device objects that share one DeviceType, and a PatternSet
 * whose Files list holds bitmap records. A ConnectedDevice then ties the first device to that
 * pattern set. Both ends of the user and pattern set link are set in memory, the graph enters the
 * context through the Devices, DeviceTypes and Users sets, and one SaveChanges call at the end
 * writes all of it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Web;
using PatternLibrary.Models;

namespace PatternLibrary.DAL
{
    /// <summary>
    /// Because it derives from CreateDatabaseIfNotExists, Entity Framework creates the schema only
    /// when the database is missing and runs Seed only right after that creation. An existing
    /// database, even an empty one, is left alone and never reseeded. To get the sample rows back,
    /// the database has to be dropped so the next initialization creates it again. Edits to the
    /// seed data below therefore reach only databases created after the edit.
    /// </summary>
    public class PatternLibraryInitializer : CreateDatabaseIfNotExists<PatternLibraryContext>
    {
        /// <summary>
        /// Receives the context the initializer has just used to create the database. The method
        /// only builds objects and attaches them to the context, and nothing reaches the database
        /// until the final SaveChanges. If any statement before it throws, no sample rows are
        /// written at all. The only ordering rule is that every object must be wired into the graph
        /// before that final call. Objects that are reachable from an entity passed to Add, or that
        /// sit in a navigation collection when changes are detected, are inserted along with it.
        /// </summary>
        protected override void Seed(PatternLibraryContext context)
        {
            // This is the single account that owns every seeded object. UserID is set explicitly
            // to 180. Whether that literal survives into the table depends on how the model maps
            // the key, since a database-generated key is assigned on insert instead. PatternSets
            // gets an empty list here because the pattern set is added to it further down, and
            // calling Add on a null collection would throw.
            User user = new User
            {
                UserID = 180,
                Username = "SampleUser",
                Email = "sampleuser@mail.example",
                PatternSets = new List<PatternSet>()
            };

            // One DeviceType instance is shared by both devices below. Both Type properties hold
            // the same object reference, so Entity Framework tracks it as one entity and inserts
            // one DeviceType row that both devices point to. Creating a second DeviceType object
            // with the same Name would instead produce two separate rows.
            DeviceType type = new DeviceType { Name = "Phoenix Hoop" };

            // This first sample device is the one the ConnectedDevice at the end refers to. ID is
            // set to 1 here and to 2 on device2; as with UserID, the key mapping decides whether
            // these literals are kept. Each date comes from its own DateTime.Now read at seed
            // time, in local clock time. Seeding at 14:30 gives a manufacture date of 14:30 the
            // previous day and a purchase date of 14:30 that day, apart from the few ticks between
            // the reads.
            Device device = new Device
            {
                ID = 1,
                Name = "My Phoenix",
                Type = type,
                Serial = "SN123123123",
                ManufactureDate = DateTime.Now.AddDays(-1),
                PurchaseDate = DateTime.Now 
            };

            // The second device uses the same shared type and computes its dates the same way. Its
            // Serial differs from the first only in the last character, 4 instead of 3. No
            // ConnectedDevice refers to this device, so after seeding it exists only as a device
            // owned by the user.
            Device device2 = new Device
            {
                ID = 2,
                Name = "My Second Phoenix",
                Type = type,
                Serial = "SN123123124",
                ManufactureDate = DateTime.Now.AddDays(-1),
                PurchaseDate = DateTime.Now
            };

            // Setting Owner before the devices are added means that adding the first device also
            // pulls the user into the context as a new entity. The ownership link is written from
            // the device side only, through these references.
            device.Owner = user;
            device2.Owner = user;


            // DbSet.Add marks the device and every untracked object reachable from it as Added,
            // which here means the user and the shared DeviceType. The pattern set, its files and
            // the connected device are not attached to the user yet. They enter the context later,
            // through the Users.Add call and the change detection that runs before saving.
            context.Devices.Add(device);
            context.Devices.Add(device2);
            // The DeviceType is already tracked as Added, because it is reachable through
            // device.Type from the first Devices.Add call, and this call leaves it in that state.
            // It keeps the type's insertion explicit, and it would still add the type if the
            // devices were taken out of the seed.
            context.DeviceTypes.Add(type);


            // This pattern set receives the bitmap list below. Owner is set here and the same
            // object is added to user.PatternSets right after, so both sides of the user and
            // pattern set relationship agree in memory before saving. The set is never passed to a
            // DbSet directly; it reaches the context only through the user and the
            // ConnectedDevice.
            PatternSet patternSet = new PatternSet
            {
                Name = "Phoenix 2016 Patterns",
                Owner = user
            };

            // This works only because PatternSets was created as an empty list in the user
            // initializer. After this call the user's collection holds exactly one set, and the
            // ConnectedDevice built later points at that same object.
            user.PatternSets.Add(patternSet);

            // add files
            List<File> files = new List<File>();
            // Each record pairs a Name with a URL made of the fixed prefix
            // /PatternLibrary/SampleUser/1/ followed by the same Name, character for character.
            // For this entry that gives /PatternLibrary/SampleUser/1/afghan.bmp. The prefix
            // repeats the user name and the segment 1 as literals instead of reading user.Username
            // or any key, so renaming the user or changing IDs leaves every URL as it is. Width,
            // Height and Size are plain literals, and nothing here opens the bitmaps to fill them
            // in.
            files.Add(new File
            {
                Name = "afghan.bmp",
                URL = "/PatternLibrary/SampleUser/1/afghan.bmp",
                Width = 30,
                Height = 30,
                Size = 2816

            });
            // Size cannot be worked out from Width and Height in this list. This record covers 24
            // × 30 = 720 with Size 2216. bolt_32x32 further down covers 26 × 27 = 702 and also has
            // Size 2216, and coolwiggle at 11 × 60 = 660 has 2216 too. Code that needs Size has to
            // read the stored value.
            files.Add(new File
            {
                Name = "aztec_rainbow_24px.bmp",
                URL = "/PatternLibrary/SampleUser/1/aztec_rainbow_24px.bmp",
                Width = 24,
                Height = 30,
                Size = 2216

            });
            // Here Width × Height is 100 × 50 = 5000 and Size is 15056. Several later records go
            // past 32767, for example bw_burst at 38756 and shimrit_rainbow at 71592. Whatever
            // column Size maps to must therefore hold values wider than a 16-bit integer.
            files.Add(new File
            {
                Name = "binary_comets.bmp",
                URL = "/PatternLibrary/SampleUser/1/binary_comets.bmp",
                Width = 100,
                Height = 50,
                Size = 15056

            });
            // This is one of the smallest records, at 5 × 5 = 25 with Size 136.
            // bounce_arrows_blue, at 6 × 4 = 24, and tinychecks, also 5 × 5, carry the same Size.
            // A Size value alone does not identify one bitmap.
            files.Add(new File
            {
                Name = "bittyrainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/bittyrainbow.bmp",
                Width = 5,
                Height = 5,
                Size = 136

            });
            files.Add(new File
            {
                Name = "blackstar.bmp",
                URL = "/PatternLibrary/SampleUser/1/blackstar.bmp",
                Width = 30,
                Height = 30,
                Size = 2816

            });
            files.Add(new File
            {
                Name = "blossom1.bmp",
                URL = "/PatternLibrary/SampleUser/1/blossom1.bmp",
                Width = 32,
                Height = 32,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "bluesparkle.bmp",
                URL = "/PatternLibrary/SampleUser/1/bluesparkle.bmp",
                Width = 50,
                Height = 50,
                Size = 2980

            });
            files.Add(new File
            {
                Name = "bluewiggle.bmp",
                URL = "/PatternLibrary/SampleUser/1/bluewiggle.bmp",
                Width = 32,
                Height = 32,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "blueyellowsquare.bmp",
                URL = "/PatternLibrary/SampleUser/1/blueyellowsquare.bmp",
                Width = 80,
                Height = 80,
                Size = 19256

            });
            files.Add(new File
            {
                Name = "blue_lines.bmp",
                URL = "/PatternLibrary/SampleUser/1/blue_lines.bmp",
                Width = 24,
                Height = 24,
                Size = 1784

            });
            files.Add(new File
            {
                Name = "blue_red_squiggles.bmp",
                URL = "/PatternLibrary/SampleUser/1/blue_red_squiggles.bmp",
                Width = 42,
                Height = 48,
                Size = 6198

            });
            files.Add(new File
            {
                Name = "blue_sun.bmp",
                URL = "/PatternLibrary/SampleUser/1/blue_sun.bmp",
                Width = 37,
                Height = 30,
                Size = 3416

            });
            // The digits in a file name are never parsed. This entry is named bolt_32x32 but
            // stores Width 26 and Height 27, and those stored fields, not the name, are what the
            // database receives. sun_32x32 further down happens to store 32 × 32.
            files.Add(new File
            {
                Name = "bolt_32x32.bmp",
                URL = "/PatternLibrary/SampleUser/1/bolt_32x32.bmp",
                Width = 26,
                Height = 27,
                Size = 2216

            });
            files.Add(new File
            {
                Name = "bounce_arrows_blue.bmp",
                URL = "/PatternLibrary/SampleUser/1/bounce_arrows_blue.bmp",
                Width = 6,
                Height = 4,
                Size = 136

            });
            // The list is not limited to wide or square images. This one is 24 wide and 46 tall,
            // and chase1_purples, at 25 × 278, is taller still. Nothing in the seed requires Width
            // to be at least Height.
            files.Add(new File
            {
                Name = "bounce_cross.bmp",
                URL = "/PatternLibrary/SampleUser/1/bounce_cross.bmp",
                Width = 24,
                Height = 46,
                Size = 3368

            });
            files.Add(new File
            {
                Name = "bounce_fast_dots.bmp",
                URL = "/PatternLibrary/SampleUser/1/bounce_fast_dots.bmp",
                Width = 24,
                Height = 23,
                Size = 1712

            });
            // bounce_teal_white_saw is 6 × 6 with Size 174, while cheskers2 further down is also 6
            // × 6 but has Size 176. Equal dimensions do not imply equal Size, so the two fields
            // must be kept as separate values.
            files.Add(new File
            {
                Name = "bounce_teal_white_saw.bmp",
                URL = "/PatternLibrary/SampleUser/1/bounce_teal_white_saw.bmp",
                Width = 6,
                Height = 6,
                Size = 174

            });
            files.Add(new File
            {
                Name = "bounce_waves_red2.bmp",
                URL = "/PatternLibrary/SampleUser/1/bounce_waves_red2.bmp",
                Width = 24,
                Height = 24,
                Size = 1784

            });
            files.Add(new File
            {
                Name = "bouncingrainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/bouncingrainbow.bmp",
                Width = 16,
                Height = 30,
                Size = 1496

            });
            files.Add(new File
            {
                Name = "bow.bmp",
                URL = "/PatternLibrary/SampleUser/1/bow.bmp",
                Width = 30,
                Height = 17,
                Size = 680

            });
            files.Add(new File
            {
                Name = "bursts.bmp",
                URL = "/PatternLibrary/SampleUser/1/bursts.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });
            // burst_03 and scales further down both store 100 × 100 = 10000 with Size 30056.
            // Records may share every numeric field and still be different entries, told apart
            // only by Name and URL.
            files.Add(new File
            {
                Name = "burst_03.bmp",
                URL = "/PatternLibrary/SampleUser/1/burst_03.bmp",
                Width = 100,
                Height = 100,
                Size = 30056

            });
            files.Add(new File
            {
                Name = "burst_bright_purple.bmp",
                URL = "/PatternLibrary/SampleUser/1/burst_bright_purple.bmp",
                Width = 72,
                Height = 72,
                Size = 15608

            });
            // At 100 × 129 = 12900 this record's Size of 38756 is above 32767, which is one of the
            // values that rules out a 16-bit Size column. Width and Height here, 100 and 129, fit
            // comfortably in any integer type.
            files.Add(new File
            {
                Name = "bw_burst.bmp",
                URL = "/PatternLibrary/SampleUser/1/bw_burst.bmp",
                Width = 100,
                Height = 129,
                Size = 38756

            });
            files.Add(new File
            {
                Name = "catrainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/catrainbow.bmp",
                Width = 100,
                Height = 25,
                Size = 7556

            });
            // At 25 wide by 278 tall, this is an example of Height far exceeding Width. Any view
            // that lays these records out must not assume a bounded aspect ratio; here the height
            // is more than eleven times the width.
            files.Add(new File
            {
                Name = "chase1_purples.bmp",
                URL = "/PatternLibrary/SampleUser/1/chase1_purples.bmp",
                Width = 25,
                Height = 278,
                Size = 8864

            });
            // chaseblue and chaseblue2 have identical Width, Height and Size: 25 × 25 and 1956. No
            // deduplication by content takes place, and both rows are inserted. They differ only
            // in Name and in the URL built from it.
            files.Add(new File
            {
                Name = "chaseblue.bmp",
                URL = "/PatternLibrary/SampleUser/1/chaseblue.bmp",
                Width = 25,
                Height = 25,
                Size = 1956

            });
            files.Add(new File
            {
                Name = "chaseblue2.bmp",
                URL = "/PatternLibrary/SampleUser/1/chaseblue2.bmp",
                Width = 25,
                Height = 25,
                Size = 1956

            });
            files.Add(new File
            {
                Name = "chasecomet.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasecomet.bmp",
                Width = 50,
                Height = 27,
                Size = 1540

            });
            files.Add(new File
            {
                Name = "chasepink.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasepink.bmp",
                Width = 25,
                Height = 25,
                Size = 1956

            });
            files.Add(new File
            {
                Name = "chasepinkred.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasepinkred.bmp",
                Width = 33,
                Height = 33,
                Size = 3356

            });
            files.Add(new File
            {
                Name = "chasepixel.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasepixel.bmp",
                Width = 25,
                Height = 25,
                Size = 1956

            });
            files.Add(new File
            {
                Name = "chaserballblue.bmp",
                URL = "/PatternLibrary/SampleUser/1/chaserballblue.bmp",
                Width = 26,
                Height = 26,
                Size = 2136

            });
            files.Add(new File
            {
                Name = "chaserballpink.bmp",
                URL = "/PatternLibrary/SampleUser/1/chaserballpink.bmp",
                Width = 26,
                Height = 26,
                Size = 2136

            });
            files.Add(new File
            {
                Name = "chasered.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasered.bmp",
                Width = 80,
                Height = 80,
                Size = 19256

            });
            files.Add(new File
            {
                Name = "chaseredwhite.bmp",
                URL = "/PatternLibrary/SampleUser/1/chaseredwhite.bmp",
                Width = 25,
                Height = 25,
                Size = 1956

            });
            // chasestar_blue and chasestar_green are both 50 wide. The green one is taller, 33
            // against 31, yet its Size of 1852 is well below the blue one's 4768. Size can fall
            // while the dimensions grow, another case where one field cannot be checked against
            // the others.
            files.Add(new File
            {
                Name = "chasestar_blue.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasestar_blue.bmp",
                Width = 50,
                Height = 31,
                Size = 4768

            });
            files.Add(new File
            {
                Name = "chasestar_green.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasestar_green.bmp",
                Width = 50,
                Height = 33,
                Size = 1852

            });
            files.Add(new File
            {
                Name = "chasestar_pink.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasestar_pink.bmp",
                Width = 50,
                Height = 31,
                Size = 4768

            });
            files.Add(new File
            {
                Name = "chasestar_purple.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasestar_purple.bmp",
                Width = 50,
                Height = 31,
                Size = 4768

            });
            files.Add(new File
            {
                Name = "chase_fast_comets.bmp",
                URL = "/PatternLibrary/SampleUser/1/chase_fast_comets.bmp",
                Width = 32,
                Height = 8,
                Size = 824

            });
            // chase_pink and chase_teal are both 3 × 3 = 9 with Size 90. Records this small sit in
            // the same list as ones many thousands of times larger, and the seed does not group
            // them by size.
            files.Add(new File
            {
                Name = "chase_pink.bmp",
                URL = "/PatternLibrary/SampleUser/1/chase_pink.bmp",
                Width = 3,
                Height = 3,
                Size = 90

            });
            // At 3 wide and 24 tall, this record shows the narrowest width paired with a larger
            // height. Its Size of 344 is set directly rather than computed.
            files.Add(new File
            {
                Name = "chase_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/chase_rainbow.bmp",
                Width = 3,
                Height = 24,
                Size = 344

            });
            files.Add(new File
            {
                Name = "chase_teal.bmp",
                URL = "/PatternLibrary/SampleUser/1/chase_teal.bmp",
                Width = 3,
                Height = 3,
                Size = 90

            });
            files.Add(new File
            {
                Name = "chasingrainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasingrainbow.bmp",
                Width = 64,
                Height = 16,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "chasingtb.bmp",
                URL = "/PatternLibrary/SampleUser/1/chasingtb.bmp",
                Width = 140,
                Height = 140,
                Size = 20680

            });
            // At 2 × 2 = 4 with Size 70, this is among the smallest records. The stored Size is
            // not zero even though the dimensions are tiny.
            files.Add(new File
            {
                Name = "checkers_white.bmp",
                URL = "/PatternLibrary/SampleUser/1/checkers_white.bmp",
                Width = 2,
                Height = 2,
                Size = 70

            });
            files.Add(new File
            {
                Name = "cheskers2.bmp",
                URL = "/PatternLibrary/SampleUser/1/cheskers2.bmp",
                Width = 6,
                Height = 6,
                Size = 176

            });
            files.Add(new File
            {
                Name = "chromechase.bmp",
                URL = "/PatternLibrary/SampleUser/1/chromechase.bmp",
                Width = 20,
                Height = 20,
                Size = 1256

            });
            files.Add(new File
            {
                Name = "circles.bmp",
                URL = "/PatternLibrary/SampleUser/1/circles.bmp",
                Width = 17,
                Height = 17,
                Size = 940

            });
            // colorful_checkers, at 155 × 100 = 15500, has a Width above 150. Any fixed-size
            // preview that assumes small widths would have to scale it.
            files.Add(new File
            {
                Name = "colorful_checkers.bmp",
                URL = "/PatternLibrary/SampleUser/1/colorful_checkers.bmp",
                Width = 155,
                Height = 100,
                Size = 15792

            });
            files.Add(new File
            {
                Name = "coolwiggle.bmp",
                URL = "/PatternLibrary/SampleUser/1/coolwiggle.bmp",
                Width = 11,
                Height = 60,
                Size = 2216

            });
            files.Add(new File
            {
                Name = "cosmos.bmp",
                URL = "/PatternLibrary/SampleUser/1/cosmos.bmp",
                Width = 42,
                Height = 72,
                Size = 9270

            });
            files.Add(new File
            {
                Name = "crazyzebra.bmp",
                URL = "/PatternLibrary/SampleUser/1/crazyzebra.bmp",
                Width = 20,
                Height = 20,
                Size = 1256

            });
            files.Add(new File
            {
                Name = "cry.bmp",
                URL = "/PatternLibrary/SampleUser/1/cry.bmp",
                Width = 10,
                Height = 5,
                Size = 216

            });
            files.Add(new File
            {
                Name = "cubes_02.bmp",
                URL = "/PatternLibrary/SampleUser/1/cubes_02.bmp",
                Width = 20,
                Height = 18,
                Size = 1136

            });
            files.Add(new File
            {
                Name = "cutesywiggles.bmp",
                URL = "/PatternLibrary/SampleUser/1/cutesywiggles.bmp",
                Width = 80,
                Height = 20,
                Size = 4856

            });
            files.Add(new File
            {
                Name = "diamondbicular_blue.bmp",
                URL = "/PatternLibrary/SampleUser/1/diamondbicular_blue.bmp",
                Width = 42,
                Height = 42,
                Size = 5432

            });
            files.Add(new File
            {
                Name = "diamondlattice.bmp",
                URL = "/PatternLibrary/SampleUser/1/diamondlattice.bmp",
                Width = 16,
                Height = 32,
                Size = 1592

            });
            files.Add(new File
            {
                Name = "diamonds.bmp",
                URL = "/PatternLibrary/SampleUser/1/diamonds.bmp",
                Width = 42,
                Height = 42,
                Size = 5432

            });
            files.Add(new File
            {
                Name = "diamonds_white.bmp",
                URL = "/PatternLibrary/SampleUser/1/diamonds_white.bmp",
                Width = 41,
                Height = 126,
                Size = 6484

            });
            files.Add(new File
            {
                Name = "diamond_grid.bmp",
                URL = "/PatternLibrary/SampleUser/1/diamond_grid.bmp",
                Width = 20,
                Height = 36,
                Size = 2216

            });
            files.Add(new File
            {
                Name = "discosquares.bmp",
                URL = "/PatternLibrary/SampleUser/1/discosquares.bmp",
                Width = 30,
                Height = 30,
                Size = 2816

            });
            files.Add(new File
            {
                Name = "donuts.bmp",
                URL = "/PatternLibrary/SampleUser/1/donuts.bmp",
                Width = 45,
                Height = 21,
                Size = 1140

            });
            files.Add(new File
            {
                Name = "dotdotdash1.bmp",
                URL = "/PatternLibrary/SampleUser/1/dotdotdash1.bmp",
                Width = 18,
                Height = 20,
                Size = 1176

            });
            files.Add(new File
            {
                Name = "dotdotdash2.bmp",
                URL = "/PatternLibrary/SampleUser/1/dotdotdash2.bmp",
                Width = 18,
                Height = 20,
                Size = 1176

            });
            files.Add(new File
            {
                Name = "dots_lines.bmp",
                URL = "/PatternLibrary/SampleUser/1/dots_lines.bmp",
                Width = 36,
                Height = 48,
                Size = 5240

            });
            files.Add(new File
            {
                Name = "egypt2.bmp",
                URL = "/PatternLibrary/SampleUser/1/egypt2.bmp",
                Width = 36,
                Height = 8,
                Size = 920

            });
            files.Add(new File
            {
                Name = "extradots.bmp",
                URL = "/PatternLibrary/SampleUser/1/extradots.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });
            files.Add(new File
            {
                Name = "eyeorsomething.bmp",
                URL = "/PatternLibrary/SampleUser/1/eyeorsomething.bmp",
                Width = 30,
                Height = 30,
                Size = 2816

            });
            files.Add(new File
            {
                Name = "fencebluegreen.bmp",
                URL = "/PatternLibrary/SampleUser/1/fencebluegreen.bmp",
                Width = 18,
                Height = 33,
                Size = 1904

            });
            // fiesta is 48 × 48 with Size 6966. rainbow_bullseye, with the same dimensions, stores
            // 6968. The two-unit gap is kept exactly as written, because both values go to the
            // database verbatim.
            files.Add(new File
            {
                Name = "fiesta.bmp",
                URL = "/PatternLibrary/SampleUser/1/fiesta.bmp",
                Width = 48,
                Height = 48,
                Size = 6966

            });
            files.Add(new File
            {
                Name = "flake1.bmp",
                URL = "/PatternLibrary/SampleUser/1/flake1.bmp",
                Width = 32,
                Height = 32,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "flames.bmp",
                URL = "/PatternLibrary/SampleUser/1/flames.bmp",
                Width = 100,
                Height = 20,
                Size = 6056

            });
            files.Add(new File
            {
                Name = "flower.bmp",
                URL = "/PatternLibrary/SampleUser/1/flower.bmp",
                Width = 32,
                Height = 32,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "flower3.bmp",
                URL = "/PatternLibrary/SampleUser/1/flower3.bmp",
                Width = 64,
                Height = 64,
                Size = 12344

            });
            files.Add(new File
            {
                Name = "flowerpinkpurple.bmp",
                URL = "/PatternLibrary/SampleUser/1/flowerpinkpurple.bmp",
                Width = 100,
                Height = 49,
                Size = 14756

            });
            files.Add(new File
            {
                Name = "flowerrb.bmp",
                URL = "/PatternLibrary/SampleUser/1/flowerrb.bmp",
                Width = 50,
                Height = 50,
                Size = 3680

            });
            files.Add(new File
            {
                Name = "fractals_29.bmp",
                URL = "/PatternLibrary/SampleUser/1/fractals_29.bmp",
                Width = 64,
                Height = 64,
                Size = 12344

            });
            files.Add(new File
            {
                Name = "freezesover.bmp",
                URL = "/PatternLibrary/SampleUser/1/freezesover.bmp",
                Width = 80,
                Height = 56,
                Size = 13496

            });
            files.Add(new File
            {
                Name = "grade_flash.bmp",
                URL = "/PatternLibrary/SampleUser/1/grade_flash.bmp",
                Width = 75,
                Height = 150,
                Size = 34256

            });
            files.Add(new File
            {
                Name = "gradient05.bmp",
                URL = "/PatternLibrary/SampleUser/1/gradient05.bmp",
                Width = 100,
                Height = 300,
                Size = 31080

            });
            files.Add(new File
            {
                Name = "gradientbrick.bmp",
                URL = "/PatternLibrary/SampleUser/1/gradientbrick.bmp",
                Width = 60,
                Height = 73,
                Size = 13196

            });
            files.Add(new File
            {
                Name = "gradientrb.bmp",
                URL = "/PatternLibrary/SampleUser/1/gradientrb.bmp",
                Width = 8,
                Height = 100,
                Size = 1580

            });
            files.Add(new File
            {
                Name = "greekfade1.bmp",
                URL = "/PatternLibrary/SampleUser/1/greekfade1.bmp",
                Width = 84,
                Height = 86,
                Size = 8300

            });
            files.Add(new File
            {
                Name = "greenredlines.bmp",
                URL = "/PatternLibrary/SampleUser/1/greenredlines.bmp",
                Width = 18,
                Height = 33,
                Size = 1904

            });
            files.Add(new File
            {
                Name = "greenwiggles.bmp",
                URL = "/PatternLibrary/SampleUser/1/greenwiggles.bmp",
                Width = 60,
                Height = 73,
                Size = 13196

            });
            // At 146 × 146 = 21316 with Size 64296, this is one of the largest records by Size,
            // second to shimrit_rainbow's 71592. Both numbers exceed what a 16-bit integer holds.
            files.Add(new File
            {
                Name = "green_single_chase.bmp",
                URL = "/PatternLibrary/SampleUser/1/green_single_chase.bmp",
                Width = 146,
                Height = 146,
                Size = 64296

            });
            files.Add(new File
            {
                Name = "green_solid.bmp",
                URL = "/PatternLibrary/SampleUser/1/green_solid.bmp",
                Width = 10,
                Height = 10,
                Size = 376

            });
            files.Add(new File
            {
                Name = "greysquares2.bmp",
                URL = "/PatternLibrary/SampleUser/1/greysquares2.bmp",
                Width = 20,
                Height = 5,
                Size = 356

            });
            files.Add(new File
            {
                Name = "gridrb.bmp",
                URL = "/PatternLibrary/SampleUser/1/gridrb.bmp",
                Width = 120,
                Height = 120,
                Size = 14488

            });
            files.Add(new File
            {
                Name = "grid_aqua.bmp",
                URL = "/PatternLibrary/SampleUser/1/grid_aqua.bmp",
                Width = 7,
                Height = 7,
                Size = 224

            });
            files.Add(new File
            {
                Name = "grid_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/grid_rainbow.bmp",
                Width = 6,
                Height = 30,
                Size = 656

            });
            files.Add(new File
            {
                Name = "hearts.bmp",
                URL = "/PatternLibrary/SampleUser/1/hearts.bmp",
                Width = 24,
                Height = 16,
                Size = 1208

            });
            // heartsmulti is 145 wide but only 9 tall, giving 145 × 9 = 1305 with Size 1432. Wide,
            // short strips like this one and orangeyellow6 at 160 × 5 appear alongside tall ones.
            files.Add(new File
            {
                Name = "heartsmulti.bmp",
                URL = "/PatternLibrary/SampleUser/1/heartsmulti.bmp",
                Width = 145,
                Height = 9,
                Size = 1432

            });
            // honeycomb_pink stores Size 1638, while honeycomb_rainbow and honeycomb_teal, with
            // the same 29 × 18 dimensions, store 1640. Records in a visual family can still differ
            // slightly in Size.
            files.Add(new File
            {
                Name = "honeycomb_pink.bmp",
                URL = "/PatternLibrary/SampleUser/1/honeycomb_pink.bmp",
                Width = 29,
                Height = 18,
                Size = 1638

            });
            files.Add(new File
            {
                Name = "honeycomb_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/honeycomb_rainbow.bmp",
                Width = 29,
                Height = 18,
                Size = 1640

            });
            files.Add(new File
            {
                Name = "honeycomb_teal.bmp",
                URL = "/PatternLibrary/SampleUser/1/honeycomb_teal.bmp",
                Width = 29,
                Height = 18,
                Size = 1640

            });
            files.Add(new File
            {
                Name = "isopop_green.bmp",
                URL = "/PatternLibrary/SampleUser/1/isopop_green.bmp",
                Width = 8,
                Height = 4,
                Size = 152

            });
            // The iso_ records share 14 × 14 = 196 and Size 672. iso_white_rainbow further down
            // breaks the run at 18 × 36, so a shared name prefix does not imply shared dimensions.
            files.Add(new File
            {
                Name = "iso_green.bmp",
                URL = "/PatternLibrary/SampleUser/1/iso_green.bmp",
                Width = 14,
                Height = 14,
                Size = 672

            });
            files.Add(new File
            {
                Name = "iso_green_whitestrobe.bmp",
                URL = "/PatternLibrary/SampleUser/1/iso_green_whitestrobe.bmp",
                Width = 14,
                Height = 14,
                Size = 672

            });
            files.Add(new File
            {
                Name = "iso_purple.bmp",
                URL = "/PatternLibrary/SampleUser/1/iso_purple.bmp",
                Width = 14,
                Height = 14,
                Size = 672

            });
            files.Add(new File
            {
                Name = "iso_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/iso_rainbow.bmp",
                Width = 14,
                Height = 14,
                Size = 672

            });
            files.Add(new File
            {
                Name = "iso_red.bmp",
                URL = "/PatternLibrary/SampleUser/1/iso_red.bmp",
                Width = 14,
                Height = 14,
                Size = 672

            });
            files.Add(new File
            {
                Name = "iso_white.bmp",
                URL = "/PatternLibrary/SampleUser/1/iso_white.bmp",
                Width = 14,
                Height = 14,
                Size = 672

            });
            files.Add(new File
            {
                Name = "iso_white_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/iso_white_rainbow.bmp",
                Width = 18,
                Height = 36,
                Size = 2072

            });
            files.Add(new File
            {
                Name = "jumbley.bmp",
                URL = "/PatternLibrary/SampleUser/1/jumbley.bmp",
                Width = 10,
                Height = 6,
                Size = 248

            });
            files.Add(new File
            {
                Name = "jwwavycolors.bmp",
                URL = "/PatternLibrary/SampleUser/1/jwwavycolors.bmp",
                Width = 20,
                Height = 95,
                Size = 5756

            });
            files.Add(new File
            {
                Name = "keys.bmp",
                URL = "/PatternLibrary/SampleUser/1/keys.bmp",
                Width = 80,
                Height = 6,
                Size = 1496

            });
            files.Add(new File
            {
                Name = "leopardrb.bmp",
                URL = "/PatternLibrary/SampleUser/1/leopardrb.bmp",
                Width = 33,
                Height = 99,
                Size = 4644

            });
            files.Add(new File
            {
                Name = "leopard_pink.bmp",
                URL = "/PatternLibrary/SampleUser/1/leopard_pink.bmp",
                Width = 72,
                Height = 37,
                Size = 8048

            });
            // lineblue covers 20 × 10 = 200 with Size 192. greysquares2 and testing cover only 20
            // × 5 = 100 but store Size 356. This is a case where the larger area has the smaller
            // Size.
            files.Add(new File
            {
                Name = "lineblue.bmp",
                URL = "/PatternLibrary/SampleUser/1/lineblue.bmp",
                Width = 20,
                Height = 10,
                Size = 192

            });
            files.Add(new File
            {
                Name = "mandalarainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/mandalarainbow.bmp",
                Width = 144,
                Height = 90,
                Size = 14040

            });
            files.Add(new File
            {
                Name = "moons.bmp",
                URL = "/PatternLibrary/SampleUser/1/moons.bmp",
                Width = 160,
                Height = 30,
                Size = 14456

            });
            files.Add(new File
            {
                Name = "mouths.bmp",
                URL = "/PatternLibrary/SampleUser/1/mouths.bmp",
                Width = 40,
                Height = 33,
                Size = 4016

            });
            files.Add(new File
            {
                Name = "music.bmp",
                URL = "/PatternLibrary/SampleUser/1/music.bmp",
                Width = 160,
                Height = 30,
                Size = 14456

            });
            files.Add(new File
            {
                Name = "nochase.bmp",
                URL = "/PatternLibrary/SampleUser/1/nochase.bmp",
                Width = 40,
                Height = 20,
                Size = 872

            });
            files.Add(new File
            {
                Name = "om.bmp",
                URL = "/PatternLibrary/SampleUser/1/om.bmp",
                Width = 38,
                Height = 38,
                Size = 4464

            });
            files.Add(new File
            {
                Name = "orangeyellow6.bmp",
                URL = "/PatternLibrary/SampleUser/1/orangeyellow6.bmp",
                Width = 160,
                Height = 5,
                Size = 2456

            });
            files.Add(new File
            {
                Name = "pattern_17_fast.bmp",
                URL = "/PatternLibrary/SampleUser/1/pattern_17_fast.bmp",
                Width = 44,
                Height = 33,
                Size = 4410

            });
            files.Add(new File
            {
                Name = "peace.bmp",
                URL = "/PatternLibrary/SampleUser/1/peace.bmp",
                Width = 20,
                Height = 20,
                Size = 1256

            });
            files.Add(new File
            {
                Name = "ping1.bmp",
                URL = "/PatternLibrary/SampleUser/1/ping1.bmp",
                Width = 18,
                Height = 20,
                Size = 1176

            });
            files.Add(new File
            {
                Name = "ping2.bmp",
                URL = "/PatternLibrary/SampleUser/1/ping2.bmp",
                Width = 18,
                Height = 20,
                Size = 1176

            });
            files.Add(new File
            {
                Name = "pinkblue.bmp",
                URL = "/PatternLibrary/SampleUser/1/pinkblue.bmp",
                Width = 10,
                Height = 10,
                Size = 196

            });
            files.Add(new File
            {
                Name = "pinklightning.bmp",
                URL = "/PatternLibrary/SampleUser/1/pinklightning.bmp",
                Width = 27,
                Height = 50,
                Size = 4256

            });
            files.Add(new File
            {
                Name = "pinkwiggle.bmp",
                URL = "/PatternLibrary/SampleUser/1/pinkwiggle.bmp",
                Width = 32,
                Height = 32,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "pink_blue_lines.bmp",
                URL = "/PatternLibrary/SampleUser/1/pink_blue_lines.bmp",
                Width = 24,
                Height = 24,
                Size = 1784

            });
            files.Add(new File
            {
                Name = "plain_ninja_lines.bmp",
                URL = "/PatternLibrary/SampleUser/1/plain_ninja_lines.bmp",
                Width = 24,
                Height = 24,
                Size = 1784

            });
            files.Add(new File
            {
                Name = "plurcheck.bmp",
                URL = "/PatternLibrary/SampleUser/1/plurcheck.bmp",
                Width = 160,
                Height = 30,
                Size = 14456

            });
            files.Add(new File
            {
                Name = "pointsetta.bmp",
                URL = "/PatternLibrary/SampleUser/1/pointsetta.bmp",
                Width = 64,
                Height = 64,
                Size = 12344

            });
            files.Add(new File
            {
                Name = "purpgrad.bmp",
                URL = "/PatternLibrary/SampleUser/1/purpgrad.bmp",
                Width = 10,
                Height = 6,
                Size = 248

            });
            files.Add(new File
            {
                Name = "purples.bmp",
                URL = "/PatternLibrary/SampleUser/1/purples.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });
            files.Add(new File
            {
                Name = "purplestars.bmp",
                URL = "/PatternLibrary/SampleUser/1/purplestars.bmp",
                Width = 140,
                Height = 70,
                Size = 10556

            });
            // The Name is used exactly as written, and the URL repeats the same spelling. If
            // either string is edited, the other must be edited too, or the URL will no longer end
            // in the record's Name.
            files.Add(new File
            {
                Name = "purpyelloswtars.bmp",
                URL = "/PatternLibrary/SampleUser/1/purpyelloswtars.bmp",
                Width = 100,
                Height = 25,
                Size = 7556

            });
            files.Add(new File
            {
                Name = "purp_white_pattern.bmp",
                URL = "/PatternLibrary/SampleUser/1/purp_white_pattern.bmp",
                Width = 28,
                Height = 37,
                Size = 3164

            });
            files.Add(new File
            {
                Name = "puzzle.bmp",
                URL = "/PatternLibrary/SampleUser/1/puzzle.bmp",
                Width = 50,
                Height = 36,
                Size = 5528

            });
            files.Add(new File
            {
                Name = "rain.bmp",
                URL = "/PatternLibrary/SampleUser/1/rain.bmp",
                Width = 24,
                Height = 60,
                Size = 4376

            });
            files.Add(new File
            {
                Name = "rainblob.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainblob.bmp",
                Width = 75,
                Height = 75,
                Size = 5840

            });
            files.Add(new File
            {
                Name = "rainbowbrite2.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbowbrite2.bmp",
                Width = 10,
                Height = 10,
                Size = 376

            });
            files.Add(new File
            {
                Name = "rainbowbritechasereverse.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbowbritechasereverse.bmp",
                Width = 10,
                Height = 10,
                Size = 376

            });
            files.Add(new File
            {
                Name = "rainbowchase.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbowchase.bmp",
                Width = 20,
                Height = 20,
                Size = 1256

            });
            files.Add(new File
            {
                Name = "rainbowdrops.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbowdrops.bmp",
                Width = 100,
                Height = 25,
                Size = 7556

            });
            files.Add(new File
            {
                Name = "rainbowplus.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbowplus.bmp",
                Width = 80,
                Height = 80,
                Size = 19256

            });
            files.Add(new File
            {
                Name = "rainbowwaves.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbowwaves.bmp",
                Width = 25,
                Height = 82,
                Size = 2876

            });
            files.Add(new File
            {
                Name = "rainbow_bullseye.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbow_bullseye.bmp",
                Width = 48,
                Height = 48,
                Size = 6968

            });
            files.Add(new File
            {
                Name = "rainbow_skull.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbow_skull.bmp",
                Width = 20,
                Height = 20,
                Size = 1256

            });
            files.Add(new File
            {
                Name = "rainbow_trip.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbow_trip.bmp",
                Width = 144,
                Height = 72,
                Size = 11448

            });
            files.Add(new File
            {
                Name = "rainbow_x_long.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainbow_x_long.bmp",
                Width = 48,
                Height = 36,
                Size = 5240

            });
            files.Add(new File
            {
                Name = "rainboxchase.bmp",
                URL = "/PatternLibrary/SampleUser/1/rainboxchase.bmp",
                Width = 30,
                Height = 30,
                Size = 2816

            });
            // rbblocks covers 100 × 350 = 35000, more than the 146 × 146 = 21316 of
            // green_single_chase. Its Size of 35092 is nonetheless smaller than
            // green_single_chase's 64296, so ordering by Size and ordering by area give different
            // results.
            files.Add(new File
            {
                Name = "rbblocks.bmp",
                URL = "/PatternLibrary/SampleUser/1/rbblocks.bmp",
                Width = 100,
                Height = 350,
                Size = 35092

            });
            files.Add(new File
            {
                Name = "rbgradient.bmp",
                URL = "/PatternLibrary/SampleUser/1/rbgradient.bmp",
                Width = 95,
                Height = 21,
                Size = 6104

            });
            files.Add(new File
            {
                Name = "rbwspiral.bmp",
                URL = "/PatternLibrary/SampleUser/1/rbwspiral.bmp",
                Width = 18,
                Height = 31,
                Size = 1700

            });
            files.Add(new File
            {
                Name = "rdlines.bmp",
                URL = "/PatternLibrary/SampleUser/1/rdlines.bmp",
                Width = 44,
                Height = 42,
                Size = 2140

            });
            files.Add(new File
            {
                Name = "redyelpurplines.bmp",
                URL = "/PatternLibrary/SampleUser/1/redyelpurplines.bmp",
                Width = 18,
                Height = 33,
                Size = 1904

            });
            files.Add(new File
            {
                Name = "red_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/red_rainbow.bmp",
                Width = 140,
                Height = 140,
                Size = 58856

            });
            files.Add(new File
            {
                Name = "sacred_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/sacred_rainbow.bmp",
                Width = 30,
                Height = 18,
                Size = 1712

            });
            files.Add(new File
            {
                Name = "scales.bmp",
                URL = "/PatternLibrary/SampleUser/1/scales.bmp",
                Width = 100,
                Height = 100,
                Size = 30056

            });
            // shimrit_rainbow stores the largest Size in the list, 71592, for 90 × 263 = 23670.
            // Any length or range limit placed on Size must allow at least this value, or saving
            // the seed will fail.
            files.Add(new File
            {
                Name = "shimrit_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/shimrit_rainbow.bmp",
                Width = 90,
                Height = 263,
                Size = 71592

            });
            files.Add(new File
            {
                Name = "shine.bmp",
                URL = "/PatternLibrary/SampleUser/1/shine.bmp",
                Width = 50,
                Height = 10,
                Size = 1576

            });
            files.Add(new File
            {
                Name = "shroom.bmp",
                URL = "/PatternLibrary/SampleUser/1/shroom.bmp",
                Width = 38,
                Height = 50,
                Size = 5856

            });
            files.Add(new File
            {
                Name = "skullsparkle.bmp",
                URL = "/PatternLibrary/SampleUser/1/skullsparkle.bmp",
                Width = 146,
                Height = 74,
                Size = 32616

            });
            files.Add(new File
            {
                Name = "slowchromechase.bmp",
                URL = "/PatternLibrary/SampleUser/1/slowchromechase.bmp",
                Width = 80,
                Height = 20,
                Size = 4856

            });
            files.Add(new File
            {
                Name = "slowpurpchase.bmp",
                URL = "/PatternLibrary/SampleUser/1/slowpurpchase.bmp",
                Width = 20,
                Height = 20,
                Size = 1256

            });
            files.Add(new File
            {
                Name = "smiles.bmp",
                URL = "/PatternLibrary/SampleUser/1/smiles.bmp",
                Width = 30,
                Height = 29,
                Size = 1028

            });
            files.Add(new File
            {
                Name = "snowflake.bmp",
                URL = "/PatternLibrary/SampleUser/1/snowflake.bmp",
                Width = 32,
                Height = 32,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "spikedash.bmp",
                URL = "/PatternLibrary/SampleUser/1/spikedash.bmp",
                Width = 49,
                Height = 100,
                Size = 14856

            });
            files.Add(new File
            {
                Name = "spiral_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/spiral_rainbow.bmp",
                Width = 112,
                Height = 21,
                Size = 7112

            });
            files.Add(new File
            {
                Name = "spiral_white.bmp",
                URL = "/PatternLibrary/SampleUser/1/spiral_white.bmp",
                Width = 84,
                Height = 21,
                Size = 5348

            });
            files.Add(new File
            {
                Name = "squares.bmp",
                URL = "/PatternLibrary/SampleUser/1/squares.bmp",
                Width = 5,
                Height = 15,
                Size = 296

            });
            files.Add(new File
            {
                Name = "stars_02.bmp",
                URL = "/PatternLibrary/SampleUser/1/stars_02.bmp",
                Width = 19,
                Height = 18,
                Size = 1136

            });
            // strobe_green, strobe_purple and strobe_s0_red each store 3 × 2 = 6 with Size 78.
            // They are distinct rows because their Names and URLs differ.
            files.Add(new File
            {
                Name = "strobe_green.bmp",
                URL = "/PatternLibrary/SampleUser/1/strobe_green.bmp",
                Width = 3,
                Height = 2,
                Size = 78

            });
            files.Add(new File
            {
                Name = "strobe_purple.bmp",
                URL = "/PatternLibrary/SampleUser/1/strobe_purple.bmp",
                Width = 3,
                Height = 2,
                Size = 78

            });
            files.Add(new File
            {
                Name = "strobe_rainbow.bmp",
                URL = "/PatternLibrary/SampleUser/1/strobe_rainbow.bmp",
                Width = 24,
                Height = 24,
                Size = 1784

            });
            files.Add(new File
            {
                Name = "strobe_s0_red.bmp",
                URL = "/PatternLibrary/SampleUser/1/strobe_s0_red.bmp",
                Width = 3,
                Height = 2,
                Size = 78

            });
            // This is the only Name that starts with an upper-case letter, and its URL keeps that
            // case. Where a lookup by Name or URL compares case-sensitively, the capital S has to
            // match exactly.
            files.Add(new File
            {
                Name = "Sunset_criscross.bmp",
                URL = "/PatternLibrary/SampleUser/1/Sunset_criscross.bmp",
                Width = 48,
                Height = 16,
                Size = 2360

            });
            files.Add(new File
            {
                Name = "sunset_stars2.bmp",
                URL = "/PatternLibrary/SampleUser/1/sunset_stars2.bmp",
                Width = 16,
                Height = 100,
                Size = 1912

            });
            files.Add(new File
            {
                Name = "sun_32x32.bmp",
                URL = "/PatternLibrary/SampleUser/1/sun_32x32.bmp",
                Width = 32,
                Height = 32,
                Size = 3128

            });
            files.Add(new File
            {
                Name = "tealpinkdots.bmp",
                URL = "/PatternLibrary/SampleUser/1/tealpinkdots.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });
            files.Add(new File
            {
                Name = "teal_spiral.bmp",
                URL = "/PatternLibrary/SampleUser/1/teal_spiral.bmp",
                Width = 84,
                Height = 84,
                Size = 21224

            });
            // testing stores the same 20 × 5 and Size 356 as greysquares2. Like every other entry
            // it is saved into the sample pattern set with no flag that sets it apart.
            files.Add(new File
            {
                Name = "testing.bmp",
                URL = "/PatternLibrary/SampleUser/1/testing.bmp",
                Width = 20,
                Height = 5,
                Size = 356

            });
            files.Add(new File
            {
                Name = "tiedye.bmp",
                URL = "/PatternLibrary/SampleUser/1/tiedye.bmp",
                Width = 30,
                Height = 22,
                Size = 1784

            });
            files.Add(new File
            {
                Name = "tinychecks.bmp",
                URL = "/PatternLibrary/SampleUser/1/tinychecks.bmp",
                Width = 5,
                Height = 5,
                Size = 136

            });
            files.Add(new File
            {
                Name = "triangles3.bmp",
                URL = "/PatternLibrary/SampleUser/1/triangles3.bmp",
                Width = 60,
                Height = 73,
                Size = 13196

            });
            files.Add(new File
            {
                Name = "twinkle.bmp",
                URL = "/PatternLibrary/SampleUser/1/twinkle.bmp",
                Width = 84,
                Height = 100,
                Size = 25256

            });
            files.Add(new File
            {
                Name = "usa_flag.bmp",
                URL = "/PatternLibrary/SampleUser/1/usa_flag.bmp",
                Width = 55,
                Height = 36,
                Size = 6104

            });
            files.Add(new File
            {
                Name = "vines.bmp",
                URL = "/PatternLibrary/SampleUser/1/vines.bmp",
                Width = 24,
                Height = 48,
                Size = 3512

            });
            files.Add(new File
            {
                Name = "warmwiggle.bmp",
                URL = "/PatternLibrary/SampleUser/1/warmwiggle.bmp",
                Width = 11,
                Height = 60,
                Size = 2216

            });
            files.Add(new File
            {
                Name = "watermelon.bmp",
                URL = "/PatternLibrary/SampleUser/1/watermelon.bmp",
                Width = 64,
                Height = 64,
                Size = 12344

            });
            files.Add(new File
            {
                Name = "wavesgradient.bmp",
                URL = "/PatternLibrary/SampleUser/1/wavesgradient.bmp",
                Width = 160,
                Height = 12,
                Size = 3000

            });
            files.Add(new File
            {
                Name = "weirdstar.bmp",
                URL = "/PatternLibrary/SampleUser/1/weirdstar.bmp",
                Width = 30,
                Height = 160,
                Size = 14776

            });
            // white_boxes, at 40 × 40 = 1600, stores Size 4854. The values are not rounded to any
            // pattern, so they must be copied exactly if the seed is regenerated.
            files.Add(new File
            {
                Name = "white_boxes.bmp",
                URL = "/PatternLibrary/SampleUser/1/white_boxes.bmp",
                Width = 40,
                Height = 40,
                Size = 4854

            });
            files.Add(new File
            {
                Name = "xmaswiggles.bmp",
                URL = "/PatternLibrary/SampleUser/1/xmaswiggles.bmp",
                Width = 80,
                Height = 20,
                Size = 4856

            });
            files.Add(new File
            {
                Name = "yinyang.bmp",
                URL = "/PatternLibrary/SampleUser/1/yinyang.bmp",
                Width = 60,
                Height = 60,
                Size = 10856

            });
            files.Add(new File
            {
                Name = "zgreen.bmp",
                URL = "/PatternLibrary/SampleUser/1/zgreen.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });
            files.Add(new File
            {
                Name = "zliteblue.bmp",
                URL = "/PatternLibrary/SampleUser/1/zliteblue.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });
            files.Add(new File
            {
                Name = "zpink.bmp",
                URL = "/PatternLibrary/SampleUser/1/zpink.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });
            // This is the last record. After this call the list is complete, and the assignment to
            // Files below hands the whole list to the pattern set in the order the entries were
            // added.
            files.Add(new File
            {
                Name = "zyellow.bmp",
                URL = "/PatternLibrary/SampleUser/1/zyellow.bmp",
                Width = 50,
                Height = 50,
                Size = 7656

            });

            // The pattern set now refers to this same List object, holding the records in the
            // order they were added. That in-memory order says nothing about the order a later
            // database query returns them in. The files never set a reference back to the set, so
            // their link to it comes only from this collection.
            patternSet.Files = files;

            // Ties the first device to the user's pattern set under the name PHOENIX. Address is a
            // string of six colon-separated two-character groups. Pin is also a string, so 0000
            // keeps its leading zeros; stored as a number it would collapse to 0. Only device is
            // referenced here, not device2. The PatternSet is the same object already in
            // user.PatternSets, so both paths lead to one pattern set row.
            ConnectedDevice connectedDevice = new ConnectedDevice
            {
                Address = "11:22:33:44:55:66",
                Pin = "0000",
                Device = device,
                Name = "PHOENIX",
                PatternSet = patternSet
            };

            // Precondition: user.ConnectedDevices must already be a non-null collection, because
            // the user initializer above does not create it the way it creates PatternSets. The
            // connected device reaches the context through this collection only.
            user.ConnectedDevices.Add(connectedDevice);

            // The user is already tracked as Added, since it was pulled in with the first device.
            // The pattern set, its files and the connected device were attached to the user only
            // after that. This Add, together with the change detection that runs before saving,
            // brings that later part of the graph into the context as new entities.
            context.Users.Add(user);

            // Writes every Added entity in one call, and Entity Framework wraps SaveChanges in a
            // transaction. A failure on any row, such as a string longer than its column or a
            // clash on an explicit key like UserID 180, rolls back the whole seed. The exception
            // then propagates out of database initialization.
            context.SaveChanges();
        }
    }
}
