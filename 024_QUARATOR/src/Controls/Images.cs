/*
 * Maps icon names to WPF resource keys and bitmaps at two sizes, 32x32 and 16x16, so that XAML and
 * code can use the same picture either as a ComponentResourceKey or as a ready BitmapImage. Most
 * entries build a new ImageDescription from a literal name and a View.Core.ImageSize value on
 * every read and return its ResourceKey or BitmapImage. Some bitmaps come from
 * RImageFactory.GetAutoImage instead, and a few entries build their keys and pack-URI bitmaps
 * directly. The class has no fields, so it holds no state and each getter call produces fresh
 * objects. The nested ObjectAction classes and the IEnumerable properties regroup these getters by
 * role, and the ByName methods at the end accept any name string for lookups that no named
 * property covers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QUARATOR.Controls
{
    /// <summary>
    /// Класс с функциями в выдачей изображений и иконок по имени
    /// </summary>
    public static class Images
    {
        /// <summary>
        /// 32x32 resource key for the Attention icon. Each read constructs a new ImageDescription
        /// from the literal name and View.Core.ImageSize.Size32x32 and returns its ResourceKey. No
        /// key object is kept between reads, so XAML lookups rely on key equality rather than on
        /// getting the same instance back.
        /// </summary>
        public static ComponentResourceKey Attention32X32Key { get { return (new ImageDescription("Attention", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        /// <summary>
        /// Same name with Size16x16. The two sizes differ only in the enum value, so renaming the
        /// icon means editing the literal in all four Attention lines.
        /// </summary>
        public static ComponentResourceKey Attention16X16Key { get { return (new ImageDescription("Attention", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        /// <summary>
        /// Unlike the key, this bitmap bypasses ImageDescription. It asks
        /// RImageFactory.GetAutoImage for the name, passing the factory's own ImageSizes enum
        /// rather than View.Core.ImageSize, and returns the Image property of the result. The key
        /// and the bitmap for Attention therefore come from two separate lookups, and changing one
        /// source leaves the other untouched.
        /// </summary>
        public static BitmapImage Attention32X32BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Attention", LANVOVO.Core.Images.ImageSizes.Size32x32).Image; } }

        /// <summary>
        /// 16x16 counterpart of the factory lookup above. Whether an image is reused between reads
        /// is decided inside RImageFactory, not here.
        /// </summary>
        public static BitmapImage Attention16X16BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Attention", LANVOVO.Core.Images.ImageSizes.Size16x16).Image; } }




        /// <summary>
        /// Copy key built through ImageDescription. Both ActionInWindow key sequences yield this
        /// pair's keys.
        /// </summary>
        public static ComponentResourceKey Copy32X32Key { get { return (new ImageDescription("Copy", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        /// <summary>
        /// 16x16 Copy key, read by ActionInWindow16x16BitmapImageKeys.
        /// </summary>
        public static ComponentResourceKey Copy16X16Key { get { return (new ImageDescription("Copy", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        /// <summary>
        /// The Copy bitmap comes from RImageFactory, as Attention's does.
        /// ActionInWindow32x32BitmapImages therefore mixes factory images (Copy) with
        /// ImageDescription images (its other entries).
        /// </summary>
        public static BitmapImage Copy32X32BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Copy", LANVOVO.Core.Images.ImageSizes.Size32x32).Image; } }

        /// <summary>
        /// 16x16 Copy from the factory. GetBitmapImageByName("Copy") does not use this path; it
        /// goes through ImageDescription instead.
        /// </summary>
        public static BitmapImage Copy16X16BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Copy", LANVOVO.Core.Images.ImageSizes.Size16x16).Image; } }




        /// <summary>
        /// For Cut, the key and the bitmap are both built from one ImageDescription with the same
        /// name and size. They can only point at different pictures if the literals are edited
        /// apart.
        /// </summary>
        public static ComponentResourceKey Cut32X32Key { get { return (new ImageDescription("Cut", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Cut16X16Key { get { return (new ImageDescription("Cut", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        /// <summary>
        /// Bitmap path for Cut: the BitmapImage property of a fresh ImageDescription. A rename must
        /// update the string in all four Cut lines.
        /// </summary>
        public static BitmapImage Cut32X32BitmapImage { get { return (new ImageDescription("Cut", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Cut16X16BitmapImage { get { return (new ImageDescription("Cut", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Delete belongs to the object-action set. It is forwarded by ObjectAction.BitmalImages
        /// and ObjectAction.ResourceKeys and is yielded fourth by the ObjectAction key and bitmap
        /// sequences.
        /// </summary>
        public static ComponentResourceKey Delete32X32Key { get { return (new ImageDescription("Delete", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Delete16X16Key { get { return (new ImageDescription("Delete", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        /// <summary>
        /// Delete bitmap at 32x32. ObjectAction.BitmalImages.X32.Delete returns exactly this
        /// getter's result.
        /// </summary>
        public static BitmapImage Delete32X32BitmapImage { get { return (new ImageDescription("Delete", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Delete16X16BitmapImage { get { return (new ImageDescription("Delete", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Down is yielded last by both ActionPos sequences, after Left, Right and Up. Consumers
        /// that index those sequences depend on that position.
        /// </summary>
        public static ComponentResourceKey Down32X32Key { get { return (new ImageDescription("Down", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Down16X16Key { get { return (new ImageDescription("Down", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        /// <summary>
        /// Down bitmap at 32x32, the fourth item of ActionPos32x32BitmapImages.
        /// </summary>
        public static BitmapImage Down32X32BitmapImage { get { return (new ImageDescription("Down", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Down16X16BitmapImage { get { return (new ImageDescription("Down", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Edit is the second item of the ObjectAction sequences and has forwarding properties
        /// named Edit in all four nested ObjectAction classes.
        /// </summary>
        public static ComponentResourceKey Edit32X32Key { get { return (new ImageDescription("Edit", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Edit16X16Key { get { return (new ImageDescription("Edit", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Edit32X32BitmapImage { get { return (new ImageDescription("Edit", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Edit16X16BitmapImage { get { return (new ImageDescription("Edit", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Exit closes both ActionCommon sequences, after Help, Tools, Run and Monitor.
        /// </summary>
        public static ComponentResourceKey Exit32X32Key { get { return (new ImageDescription("Exit", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Exit16X16Key { get { return (new ImageDescription("Exit", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Exit32X32BitmapImage { get { return (new ImageDescription("Exit", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Exit16X16BitmapImage { get { return (new ImageDescription("Exit", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// The Failed key is built from the name "Failed", while the bitmaps below come from
        /// RImageFactory under another name, "Error". The ObjectState and ActionEndState key and
        /// bitmap sequences therefore reach Failed through two different names; a rename must
        /// consider both.
        /// </summary>
        public static ComponentResourceKey Failed32X32Key { get { return (new ImageDescription("Failed", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        /// <summary>
        /// 16x16 Failed key, yielded second by ObjectState16x16BitmapImageKeys and third by
        /// ActionEndState16x16BitmapImageKeys.
        /// </summary>
        public static ComponentResourceKey Failed16X16Key { get { return (new ImageDescription("Failed", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        /// <summary>
        /// Factory lookup under "Error" rather than "Failed". GetBitmapImageByName("Failed",
        /// Size32x32) builds an ImageDescription instead and so does not follow this path.
        /// </summary>
        public static BitmapImage Failed32X32BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Error", LANVOVO.Core.Images.ImageSizes.Size32x32).Image; } }

        /// <summary>
        /// 16x16 factory image under "Error". It feeds ObjectState16x16BitmapImages and
        /// ActionEndState16x16BitmapImages.
        /// </summary>
        public static BitmapImage Failed16X16BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Error", LANVOVO.Core.Images.ImageSizes.Size16x16).Image; } }




        /// <summary>
        /// Filter pair, yielded ninth by the ActionInWindow sequences, after SearchObject.
        /// </summary>
        public static ComponentResourceKey Filter32X32Key { get { return (new ImageDescription("Filter", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Filter16X16Key { get { return (new ImageDescription("Filter", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Filter32X32BitmapImage { get { return (new ImageDescription("Filter", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Filter16X16BitmapImage { get { return (new ImageDescription("Filter", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// The underscore is part of the name string handed to ImageDescription. In this class
        /// Filter_No appears in none of the grouped sequences, so it is reached through these four
        /// properties or the ByName methods.
        /// </summary>
        public static ComponentResourceKey Filter_No32X32Key { get { return (new ImageDescription("Filter_No", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Filter_No16X16Key { get { return (new ImageDescription("Filter_No", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Filter_No32X32BitmapImage { get { return (new ImageDescription("Filter_No", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Filter_No16X16BitmapImage { get { return (new ImageDescription("Filter_No", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Help opens both ActionCommon sequences.
        /// </summary>
        public static ComponentResourceKey Help32X32Key { get { return (new ImageDescription("Help", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Help16X16Key { get { return (new ImageDescription("Help", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Help32X32BitmapImage { get { return (new ImageDescription("Help", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Help16X16BitmapImage { get { return (new ImageDescription("Help", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Information is the last of the four ActionEndState items, after Ok, Warning and Failed.
        /// </summary>
        public static ComponentResourceKey Information32X32Key { get { return (new ImageDescription("Information", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Information16X16Key { get { return (new ImageDescription("Information", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Information32X32BitmapImage { get { return (new ImageDescription("Information", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Information16X16BitmapImage { get { return (new ImageDescription("Information", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Left opens both ActionPos sequences. Its index 0 there is paired with index 0 of the
        /// other size.
        /// </summary>
        public static ComponentResourceKey Left32X32Key { get { return (new ImageDescription("Left", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Left16X16Key { get { return (new ImageDescription("Left", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Left32X32BitmapImage { get { return (new ImageDescription("Left", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Left16X16BitmapImage { get { return (new ImageDescription("Left", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Monitor is the fourth ActionCommon item, between Run and Exit.
        /// </summary>
        public static ComponentResourceKey Monitor32X32Key { get { return (new ImageDescription("Monitor", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Monitor16X16Key { get { return (new ImageDescription("Monitor", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Monitor32X32BitmapImage { get { return (new ImageDescription("Monitor", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Monitor16X16BitmapImage { get { return (new ImageDescription("Monitor", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Ok is the first item of both the ObjectState and the ActionEndState sequences. Its key
        /// and bitmap come from the same ImageDescription name, unlike Failed, which follows it in
        /// those sequences.
        /// </summary>
        public static ComponentResourceKey Ok32X32Key { get { return (new ImageDescription("Ok", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Ok16X16Key { get { return (new ImageDescription("Ok", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Ok32X32BitmapImage { get { return (new ImageDescription("Ok", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Ok16X16BitmapImage { get { return (new ImageDescription("Ok", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// This pair appears in none of the grouped sequences in this class. Code reaches it only
        /// through these four properties or by passing the same literal to the ByName methods.
        /// </summary>
        public static ComponentResourceKey OpenOffice32X32Key { get { return (new ImageDescription("OpenOffice", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey OpenOffice16X16Key { get { return (new ImageDescription("OpenOffice", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage OpenOffice32X32BitmapImage { get { return (new ImageDescription("OpenOffice", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage OpenOffice16X16BitmapImage { get { return (new ImageDescription("OpenOffice", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Paste is the third ActionInWindow item, after Copy and Cut.
        /// </summary>
        public static ComponentResourceKey Paste32X32Key { get { return (new ImageDescription("Paste", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Paste16X16Key { get { return (new ImageDescription("Paste", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Paste32X32BitmapImage { get { return (new ImageDescription("Paste", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Paste16X16BitmapImage { get { return (new ImageDescription("Paste", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Plus is the first object-action icon. It is forwarded by every nested ObjectAction class
        /// and yielded first by both ObjectAction sequences.
        /// </summary>
        public static ComponentResourceKey Plus32X32Key { get { return (new ImageDescription("Plus", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Plus16X16Key { get { return (new ImageDescription("Plus", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        /// <summary>
        /// Plus bitmap at 32x32. ObjectAction.BitmalImages.X32.Plus and
        /// ObjectAction32x32BitmapImages both read this getter, so each of them gets its own new
        /// instance.
        /// </summary>
        public static BitmapImage Plus32X32BitmapImage { get { return (new ImageDescription("Plus", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Plus16X16BitmapImage { get { return (new ImageDescription("Plus", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// PlusAll is the fifth and last item of the ObjectAction sequences. Choose, which the
        /// nested classes list before it, is not yielded there.
        /// </summary>
        public static ComponentResourceKey PlusAll32X32Key { get { return (new ImageDescription("PlusAll", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey PlusAll16X16Key { get { return (new ImageDescription("PlusAll", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage PlusAll32X32BitmapImage { get { return (new ImageDescription("PlusAll", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage PlusAll16X16BitmapImage { get { return (new ImageDescription("PlusAll", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Refresh is the fourth ActionInWindow item, after Paste.
        /// </summary>
        public static ComponentResourceKey Refresh32X32Key { get { return (new ImageDescription("Refresh", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Refresh16X16Key { get { return (new ImageDescription("Refresh", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Refresh32X32BitmapImage { get { return (new ImageDescription("Refresh", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Refresh16X16BitmapImage { get { return (new ImageDescription("Refresh", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Right is the second ActionPos item, between Left and Up.
        /// </summary>
        public static ComponentResourceKey Right32X32Key { get { return (new ImageDescription("Right", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Right16X16Key { get { return (new ImageDescription("Right", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Right32X32BitmapImage { get { return (new ImageDescription("Right", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Right16X16BitmapImage { get { return (new ImageDescription("Right", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Run is the third ActionCommon item.
        /// </summary>
        public static ComponentResourceKey Run32X32Key { get { return (new ImageDescription("Run", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Run16X16Key { get { return (new ImageDescription("Run", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Run32X32BitmapImage { get { return (new ImageDescription("Run", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Run16X16BitmapImage { get { return (new ImageDescription("Run", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Save is the fifth ActionInWindow item. It is distinct from FileSave further down, which
        /// passes its own name string.
        /// </summary>
        public static ComponentResourceKey Save32X32Key { get { return (new ImageDescription("Save", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Save16X16Key { get { return (new ImageDescription("Save", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Save32X32BitmapImage { get { return (new ImageDescription("Save", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Save16X16BitmapImage { get { return (new ImageDescription("Save", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Search is the sixth ActionInWindow item. It is separate from SearchObject, SearchUp and
        /// SearchDown, which pass their own names.
        /// </summary>
        public static ComponentResourceKey Search32X32Key { get { return (new ImageDescription("Search", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Search16X16Key { get { return (new ImageDescription("Search", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Search32X32BitmapImage { get { return (new ImageDescription("Search", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Search16X16BitmapImage { get { return (new ImageDescription("Search", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// SearchObject follows Search in the ActionInWindow sequences, with a Copy entry yielded
        /// between them.
        /// </summary>
        public static ComponentResourceKey SearchObject32X32Key { get { return (new ImageDescription("SearchObject", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey SearchObject16X16Key { get { return (new ImageDescription("SearchObject", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage SearchObject32X32BitmapImage { get { return (new ImageDescription("SearchObject", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage SearchObject16X16BitmapImage { get { return (new ImageDescription("SearchObject", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// SortDown is yielded after SortUp in the ActionInWindow sequences, although it is
        /// declared first here.
        /// </summary>
        public static ComponentResourceKey SortDown32X32Key { get { return (new ImageDescription("SortDown", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey SortDown16X16Key { get { return (new ImageDescription("SortDown", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage SortDown32X32BitmapImage { get { return (new ImageDescription("SortDown", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage SortDown16X16BitmapImage { get { return (new ImageDescription("SortDown", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// SortUp precedes SortDown in the grouped sequences. Their declaration order in the class
        /// has no effect on the yield order.
        /// </summary>
        public static ComponentResourceKey SortUp32X32Key { get { return (new ImageDescription("SortUp", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey SortUp16X16Key { get { return (new ImageDescription("SortUp", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage SortUp32X32BitmapImage { get { return (new ImageDescription("SortUp", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage SortUp16X16BitmapImage { get { return (new ImageDescription("SortUp", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Tools is the second ActionCommon item.
        /// </summary>
        public static ComponentResourceKey Tools32X32Key { get { return (new ImageDescription("Tools", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Tools16X16Key { get { return (new ImageDescription("Tools", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Tools32X32BitmapImage { get { return (new ImageDescription("Tools", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Tools16X16BitmapImage { get { return (new ImageDescription("Tools", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Up is the third ActionPos item, before Down.
        /// </summary>
        public static ComponentResourceKey Up32X32Key { get { return (new ImageDescription("Up", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Up16X16Key { get { return (new ImageDescription("Up", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Up32X32BitmapImage { get { return (new ImageDescription("Up", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Up16X16BitmapImage { get { return (new ImageDescription("Up", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// View is the third object-action icon. It is forwarded by the nested ObjectAction classes
        /// under the property name View.
        /// </summary>
        public static ComponentResourceKey View32X32Key { get { return (new ImageDescription("View", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey View16X16Key { get { return (new ImageDescription("View", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage View32X32BitmapImage { get { return (new ImageDescription("View", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage View16X16BitmapImage { get { return (new ImageDescription("View", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Warning is the second ActionEndState item. It is absent from the ObjectState sequences,
        /// which hold Ok, Failed and Block.
        /// </summary>
        public static ComponentResourceKey Warning32X32Key { get { return (new ImageDescription("Warning", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Warning16X16Key { get { return (new ImageDescription("Warning", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Warning32X32BitmapImage { get { return (new ImageDescription("Warning", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Warning16X16BitmapImage { get { return (new ImageDescription("Warning", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Invisible is yielded before Visible in the ActionInWindow sequences.
        /// </summary>
        public static ComponentResourceKey Invisible32X32Key { get { return (new ImageDescription("Invisible", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Invisible16X16Key { get { return (new ImageDescription("Invisible", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Invisible32X32BitmapImage { get { return (new ImageDescription("Invisible", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Invisible16X16BitmapImage { get { return (new ImageDescription("Invisible", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Visible follows Invisible in the ActionInWindow sequences.
        /// </summary>
        public static ComponentResourceKey Visible32X32Key { get { return (new ImageDescription("Visible", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Visible16X16Key { get { return (new ImageDescription("Visible", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Visible32X32BitmapImage { get { return (new ImageDescription("Visible", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Visible16X16BitmapImage { get { return (new ImageDescription("Visible", View.Core.ImageSize.Size16x16)).BitmapImage; } }

        /// <summary>
        /// Blocked passes a different name from Block further down. The ObjectState sequences yield
        /// Block, not this pair.
        /// </summary>
        public static ComponentResourceKey Blocked32X32Key { get { return (new ImageDescription("Blocked", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Blocked16X16Key { get { return (new ImageDescription("Blocked", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Blocked32X32BitmapImage { get { return (new ImageDescription("Blocked", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Blocked16X16BitmapImage { get { return (new ImageDescription("Blocked", View.Core.ImageSize.Size16x16)).BitmapImage; } }





        /// <summary>
        /// InvertSelected is the fourteenth of the sixteen ActionInWindow items.
        /// </summary>
        public static ComponentResourceKey InvertSelected32X32Key { get { return (new ImageDescription("InvertSelected", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey InvertSelected16X16Key { get { return (new ImageDescription("InvertSelected", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage InvertSelected32X32BitmapImage { get { return (new ImageDescription("InvertSelected", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage InvertSelected16X16BitmapImage { get { return (new ImageDescription("InvertSelected", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// ClearSelected comes between InvertSelected and SelectAll in the ActionInWindow
        /// sequences. It is distinct from the Clear pair, which passes the name "Clear".
        /// </summary>
        public static ComponentResourceKey ClearSelected32X32Key { get { return (new ImageDescription("ClearSelected", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey ClearSelected16X16Key { get { return (new ImageDescription("ClearSelected", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage ClearSelected32X32BitmapImage { get { return (new ImageDescription("ClearSelected", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage ClearSelected16X16BitmapImage { get { return (new ImageDescription("ClearSelected", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// SelectAll is the last ActionInWindow item in both sizes.
        /// </summary>
        public static ComponentResourceKey SelectAll32X32Key { get { return (new ImageDescription("SelectAll", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey SelectAll16X16Key { get { return (new ImageDescription("SelectAll", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage SelectAll32X32BitmapImage { get { return (new ImageDescription("SelectAll", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage SelectAll16X16BitmapImage { get { return (new ImageDescription("SelectAll", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Sum pair, outside every grouped sequence. The name literal is the only link to the
        /// image.
        /// </summary>
        public static ComponentResourceKey Sum32X32Key { get { return (new ImageDescription("Sum", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Sum16X16Key { get { return (new ImageDescription("Sum", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Sum32X32BitmapImage { get { return (new ImageDescription("Sum", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Sum16X16BitmapImage { get { return (new ImageDescription("Sum", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Function pair, built through ImageDescription like its neighbours and not listed in any
        /// grouped sequence.
        /// </summary>
        public static ComponentResourceKey Function32X32Key { get { return (new ImageDescription("Function", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Function16X16Key { get { return (new ImageDescription("Function", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Function32X32BitmapImage { get { return (new ImageDescription("Function", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Function16X16BitmapImage { get { return (new ImageDescription("Function", View.Core.ImageSize.Size16x16)).BitmapImage; } }



        /// <summary>
        /// The literal passed to ImageDescription here matches the property stem. A ByName call
        /// with that literal and the same size therefore builds the same description.
        /// </summary>
        public static ComponentResourceKey Crystal32X32Key { get { return (new ImageDescription("Crystal", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Crystal16X16Key { get { return (new ImageDescription("Crystal", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Crystal32X32BitmapImage { get { return (new ImageDescription("Crystal", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Crystal16X16BitmapImage { get { return (new ImageDescription("Crystal", View.Core.ImageSize.Size16x16)).BitmapImage; } }





        /// <summary>
        /// This pair still goes through ImageDescription. The next few pairs instead build keys and
        /// bitmaps directly.
        /// </summary>
        public static ComponentResourceKey Excel32X32Key { get { return (new ImageDescription("Excel", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Excel16X16Key { get { return (new ImageDescription("Excel", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Excel32X32BitmapImage { get { return (new ImageDescription("Excel", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Excel16X16BitmapImage { get { return (new ImageDescription("Excel", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// The key is built directly rather than taken from ImageDescription.
        /// </summary>
        public static ComponentResourceKey ExcelAll32X32Key
        {
            get
            {
                // ComponentResourceKey equality compares TypeInTargetAssembly and ResourceId, so
                // this fresh instance still matches a resource declared with typeof(Images) and
                // the same id. The id writes the size with a lower-case x while the property name
                // uses X.
                return new ComponentResourceKey(typeof(Images), "ExcelAll32x32");
            }
        }

        /// <summary>
        /// 16x16 key of the same pair, built directly in the same way.
        /// </summary>
        public static ComponentResourceKey ExcelAll16X16Key
        {
            get
            {
                // Id string for the 16x16 key. Any resource dictionary entry must use this exact
                // id with typeof(Images) for lookups to match.
                return new ComponentResourceKey(typeof(Images), "ExcelAll16x16");
            }
        }

        /// <summary>
        /// Every read constructs a new BitmapImage from a pack URI into the QUARATOR.Controls
        /// assembly. The file name carries an underscore ("ExcelAll_32x32.png") that the resource
        /// id above does not, so the two names are kept in step by hand.
        /// </summary>
        public static BitmapImage ExcelAll32X32BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/ExcelAll_32x32.png")); } }

        /// <summary>
        /// 16x16 file of the same pair. The pack URI names the component assembly and path, so
        /// moving or renaming that PNG breaks only this getter, while the resource key getters
        /// above still return their keys unchanged.
        /// </summary>
        public static BitmapImage ExcelAll16X16BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/ExcelAll_16x16.png")); } }

        


        /// <summary>
        /// Directly built key: typeof(Images) plus a literal id, with no ImageDescription involved.
        /// </summary>
        public static ComponentResourceKey ExcelSelected32X32Key
        {
            get
            {
                // The id carries no underscore, while the matching PNG path below does.
                return new ComponentResourceKey(typeof(Images), "ExcelSelected32x32");
            }
        }

        /// <summary>
        /// 16x16 key of the same pair, built the same way.
        /// </summary>
        public static ComponentResourceKey ExcelSelected16X16Key
        {
            get
            {
                return new ComponentResourceKey(typeof(Images), "ExcelSelected16x16");
            }
        }

        /// <summary>
        /// Pack-URI bitmap. A new BitmapImage and a new Uri are constructed on every read, so
        /// repeated reads do not share an instance.
        /// </summary>
        public static BitmapImage ExcelSelected32X32BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/ExcelSelected_32x32.png")); } }

        /// <summary>
        /// 16x16 file of the same pair, loaded from the same resource folder as the 32x32 one.
        /// </summary>
        public static BitmapImage ExcelSelected16X16BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/ExcelSelected_16x16.png")); } }




        /// <summary>
        /// Another pair whose key comes straight from typeof(Images) and a literal id.
        /// </summary>
        public static ComponentResourceKey Gupta32X32Key
        {
            get
            {
                // The resource id follows the pattern of name plus "32x32". The PNG name below
                // uses name plus "_32x32".
                return new ComponentResourceKey(typeof(Images), "Gupta32x32");
            }
        }

        public static ComponentResourceKey Gupta16X16Key
        {
            get
            {
                return new ComponentResourceKey(typeof(Images), "Gupta16x16");
            }
        }

        /// <summary>
        /// Pack-URI bitmap. The file name inserts an underscore between the name and the size,
        /// unlike the key id above.
        /// </summary>
        public static BitmapImage Gupta32X32BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/Gupta_32x32.png")); } }

        public static BitmapImage Gupta16X16BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/Gupta_16x16.png")); } }



        /// <summary>
        /// Key for the SQL pair, built directly.
        /// </summary>
        public static ComponentResourceKey SQL32X32Key
        {
            get
            {
                // The literal id must match the id of the resource declared for typeof(Images), or
                // the key finds nothing.
                return new ComponentResourceKey(typeof(Images), "SQL32x32");
            }
        }

        public static ComponentResourceKey SQL16X16Key
        {
            get
            {
                return new ComponentResourceKey(typeof(Images), "SQL16x16");
            }
        }

        /// <summary>
        /// Builds a new BitmapImage from the SQL_32x32.png pack URI on each read.
        /// </summary>
        public static BitmapImage SQL32X32BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/SQL_32x32.png")); } }

        public static BitmapImage SQL16X16BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/SQL_16x16.png")); } }




        /// <summary>
        /// Last pair in this group whose key is built directly.
        /// </summary>
        public static ComponentResourceKey Word32X32Key
        {
            get
            {
                // The 32x32 id of this pair. Its 16x16 counterpart below differs only in the size
                // suffix.
                return new ComponentResourceKey(typeof(Images), "Word32x32");
            }
        }

        public static ComponentResourceKey Word16X16Key
        {
            get
            {
                return new ComponentResourceKey(typeof(Images), "Word16x16");
            }
        }

        /// <summary>
        /// Pack-URI bitmap in the same resource folder as the other direct-built pairs.
        /// </summary>
        public static BitmapImage Word32X32BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/Word_32x32.png")); } }

        public static BitmapImage Word16X16BitmapImage { get { return new BitmapImage(new Uri(@"pack://application:,,,/QUARATOR.Core;component/Resources/Images/Word_16x16.png")); } }






        /// <summary>
        /// Choose is forwarded by all four nested ObjectAction classes but is not yielded by the
        /// ObjectAction sequences.
        /// </summary>
        public static ComponentResourceKey Choose32X32Key { get { return (new ImageDescription("Choose", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Choose16X16Key { get { return (new ImageDescription("Choose", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Choose32X32BitmapImage { get { return (new ImageDescription("Choose", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Choose16X16BitmapImage { get { return (new ImageDescription("Choose", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Create pair. It is unrelated to CreateCopy below, which passes its own name string.
        /// </summary>
        public static ComponentResourceKey Create32X32Key { get { return (new ImageDescription("Create", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Create16X16Key { get { return (new ImageDescription("Create", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Create32X32BitmapImage { get { return (new ImageDescription("Create", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Create16X16BitmapImage { get { return (new ImageDescription("Create", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// CreateCopy passes its own literal, so it is a separate image from both Create and Copy.
        /// </summary>
        public static ComponentResourceKey CreateCopy32X32Key { get { return (new ImageDescription("CreateCopy", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey CreateCopy16X16Key { get { return (new ImageDescription("CreateCopy", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CreateCopy32X32BitmapImage { get { return (new ImageDescription("CreateCopy", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CreateCopy16X16BitmapImage { get { return (new ImageDescription("CreateCopy", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// 32x32 key for the CollapseAll icon.
        /// </summary>
        public static ComponentResourceKey CollapseAll32X32Key { get { return (new ImageDescription("CollapseAll", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        /// <summary>
        /// This is the 16x16 CollapseAll key, declared as CollapseAll6X16Key. Code that binds to it
        /// must use that exact property name.
        /// </summary>
        public static ComponentResourceKey CollapseAll6X16Key { get { return (new ImageDescription("CollapseAll", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CollapseAll32X32BitmapImage { get { return (new ImageDescription("CollapseAll", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CollapseAll16X16BitmapImage { get { return (new ImageDescription("CollapseAll", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Undo pair, read only through these properties or the ByName methods.
        /// </summary>
        public static ComponentResourceKey Undo32X32Key { get { return (new ImageDescription("Undo", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Undo16X16Key { get { return (new ImageDescription("Undo", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Undo32X32BitmapImage { get { return (new ImageDescription("Undo", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Undo16X16BitmapImage { get { return (new ImageDescription("Undo", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Redo pair, mirroring Undo with its own name literal.
        /// </summary>
        public static ComponentResourceKey Redo32X32Key { get { return (new ImageDescription("Redo", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Redo16X16Key { get { return (new ImageDescription("Redo", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Redo32X32BitmapImage { get { return (new ImageDescription("Redo", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Redo16X16BitmapImage { get { return (new ImageDescription("Redo", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// ReplaceSelected pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey ReplaceSelected32X32Key { get { return (new ImageDescription("ReplaceSelected", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey ReplaceSelected16X16Key { get { return (new ImageDescription("ReplaceSelected", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage ReplaceSelected32X32BitmapImage { get { return (new ImageDescription("ReplaceSelected", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage ReplaceSelected16X16BitmapImage { get { return (new ImageDescription("ReplaceSelected", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Unprintable pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Unprintable32X32Key { get { return (new ImageDescription("Unprintable", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Unprintable16X16Key { get { return (new ImageDescription("Unprintable", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Unprintable32X32BitmapImage { get { return (new ImageDescription("Unprintable", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Unprintable16X16BitmapImage { get { return (new ImageDescription("Unprintable", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// The literal is "Numering" exactly as written. The ByName methods need that same spelling
        /// to build the same description.
        /// </summary>
        public static ComponentResourceKey Numering32X32Key { get { return (new ImageDescription("Numering", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Numering16X16Key { get { return (new ImageDescription("Numering", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Numering32X32BitmapImage { get { return (new ImageDescription("Numering", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Numering16X16BitmapImage { get { return (new ImageDescription("Numering", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Wrap pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Wrap32X32Key { get { return (new ImageDescription("Wrap", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Wrap16X16Key { get { return (new ImageDescription("Wrap", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Wrap32X32BitmapImage { get { return (new ImageDescription("Wrap", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Wrap16X16BitmapImage { get { return (new ImageDescription("Wrap", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// FileOpen, FileClose and FileSave pass names distinct from Save, so they are separate
        /// images from the ActionInWindow Save entry.
        /// </summary>
        public static ComponentResourceKey FileOpen32X32Key { get { return (new ImageDescription("FileOpen", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey FileOpen16X16Key { get { return (new ImageDescription("FileOpen", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage FileOpen32X32BitmapImage { get { return (new ImageDescription("FileOpen", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage FileOpen16X16BitmapImage { get { return (new ImageDescription("FileOpen", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// FileClose pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey FileClose32X32Key { get { return (new ImageDescription("FileClose", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey FileClose16X16Key { get { return (new ImageDescription("FileClose", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage FileClose32X32BitmapImage { get { return (new ImageDescription("FileClose", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage FileClose16X16BitmapImage { get { return (new ImageDescription("FileClose", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// FileSave pair. Its name literal differs from the Save pair's.
        /// </summary>
        public static ComponentResourceKey FileSave32X32Key { get { return (new ImageDescription("FileSave", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey FileSave16X16Key { get { return (new ImageDescription("FileSave", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage FileSave32X32BitmapImage { get { return (new ImageDescription("FileSave", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage FileSave16X16BitmapImage { get { return (new ImageDescription("FileSave", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// DocNew opens a run of Doc-prefixed pairs (New, Accepted, Failed, Deleted), each passing
        /// its full literal to ImageDescription.
        /// </summary>
        public static ComponentResourceKey DocNew32X32Key { get { return (new ImageDescription("DocNew", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey DocNew16X16Key { get { return (new ImageDescription("DocNew", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage DocNew32X32BitmapImage { get { return (new ImageDescription("DocNew", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage DocNew16X16BitmapImage { get { return (new ImageDescription("DocNew", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// DocAccepted pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey DocAccepted32X32Key { get { return (new ImageDescription("DocAccepted", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey DocAccepted16X16Key { get { return (new ImageDescription("DocAccepted", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage DocAccepted32X32BitmapImage { get { return (new ImageDescription("DocAccepted", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage DocAccepted16X16BitmapImage { get { return (new ImageDescription("DocAccepted", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// DocFailed is built through ImageDescription with the name "DocFailed". Unlike the Failed
        /// pair, its bitmap does not go through RImageFactory.
        /// </summary>
        public static ComponentResourceKey DocFailed32X32Key { get { return (new ImageDescription("DocFailed", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey DocFailed16X16Key { get { return (new ImageDescription("DocFailed", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage DocFailed32X32BitmapImage { get { return (new ImageDescription("DocFailed", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage DocFailed16X16BitmapImage { get { return (new ImageDescription("DocFailed", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// DocDeleted pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey DocDeleted32X32Key { get { return (new ImageDescription("DocDeleted", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey DocDeleted16X16Key { get { return (new ImageDescription("DocDeleted", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage DocDeleted32X32BitmapImage { get { return (new ImageDescription("DocDeleted", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage DocDeleted16X16BitmapImage { get { return (new ImageDescription("DocDeleted", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Comment pair. CommentAdd and CommentDel further down are separate names.
        /// </summary>
        public static ComponentResourceKey Comment32X32Key { get { return (new ImageDescription("Comment", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Comment16X16Key { get { return (new ImageDescription("Comment", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Comment32X32BitmapImage { get { return (new ImageDescription("Comment", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Comment16X16BitmapImage { get { return (new ImageDescription("Comment", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// FormatterXML pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey FormatterXML32X32Key { get { return (new ImageDescription("FormatterXML", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey FormatterXML16X16Key { get { return (new ImageDescription("FormatterXML", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage FormatterXML32X32BitmapImage { get { return (new ImageDescription("FormatterXML", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage FormatterXML16X16BitmapImage { get { return (new ImageDescription("FormatterXML", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Bank has bitmap properties only, both from RImageFactory. There is no resource key for
        /// it here.
        /// </summary>
        public static BitmapImage Bank32X32BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Bank", LANVOVO.Core.Images.ImageSizes.Size32x32).Image; } }

        public static BitmapImage Bank16X16BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Bank", LANVOVO.Core.Images.ImageSizes.Size16x16).Image; } }




        /// <summary>
        /// Branch likewise has factory bitmaps only and no resource key.
        /// </summary>
        public static BitmapImage Branch32X32BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Branch", LANVOVO.Core.Images.ImageSizes.Size32x32).Image; } }

        public static BitmapImage Branch16X16BitmapImage { get { return LANVOVO.Core.Images.RImageFactory.GetAutoImage("Branch", LANVOVO.Core.Images.ImageSizes.Size16x16).Image; } }




        /// <summary>
        /// Office pair, back to ImageDescription for both key and bitmap.
        /// </summary>
        public static ComponentResourceKey Office32X32Key { get { return (new ImageDescription("Office", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Office16X16Key { get { return (new ImageDescription("Office", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Office32X32BitmapImage { get { return (new ImageDescription("Office", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Office16X16BitmapImage { get { return (new ImageDescription("Office", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Depart pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Depart32X32Key { get { return (new ImageDescription("Depart", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Depart16X16Key { get { return (new ImageDescription("Depart", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Depart32X32BitmapImage { get { return (new ImageDescription("Depart", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Depart16X16BitmapImage { get { return (new ImageDescription("Depart", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Block is the third item of both ObjectState sequences, after Ok and Failed.
        /// </summary>
        public static ComponentResourceKey Block32X32Key { get { return (new ImageDescription("Block", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Block16X16Key { get { return (new ImageDescription("Block", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Block32X32BitmapImage { get { return (new ImageDescription("Block", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Block16X16BitmapImage { get { return (new ImageDescription("Block", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// FetchAll pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey FetchAll32X32Key { get { return (new ImageDescription("FetchAll", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey FetchAll16X16Key { get { return (new ImageDescription("FetchAll", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage FetchAll32X32BitmapImage { get { return (new ImageDescription("FetchAll", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage FetchAll16X16BitmapImage { get { return (new ImageDescription("FetchAll", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// FetchNext pair, the companion name to FetchAll.
        /// </summary>
        public static ComponentResourceKey FetchNext32X32Key { get { return (new ImageDescription("FetchNext", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey FetchNext16X16Key { get { return (new ImageDescription("FetchNext", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage FetchNext32X32BitmapImage { get { return (new ImageDescription("FetchNext", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage FetchNext16X16BitmapImage { get { return (new ImageDescription("FetchNext", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Data pair. UserData below is a separate name.
        /// </summary>
        public static ComponentResourceKey Data32X32Key { get { return (new ImageDescription("Data", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Data16X16Key { get { return (new ImageDescription("Data", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Data32X32BitmapImage { get { return (new ImageDescription("Data", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Data16X16BitmapImage { get { return (new ImageDescription("Data", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// UserData pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey UserData32X32Key { get { return (new ImageDescription("UserData", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey UserData16X16Key { get { return (new ImageDescription("UserData", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage UserData32X32BitmapImage { get { return (new ImageDescription("UserData", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage UserData16X16BitmapImage { get { return (new ImageDescription("UserData", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// ZoomOut is declared before Zoom. Both pass their own name literals.
        /// </summary>
        public static ComponentResourceKey ZoomOut32X32Key { get { return (new ImageDescription("ZoomOut", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey ZoomOut16X16Key { get { return (new ImageDescription("ZoomOut", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage ZoomOut32X32BitmapImage { get { return (new ImageDescription("ZoomOut", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage ZoomOut16X16BitmapImage { get { return (new ImageDescription("ZoomOut", View.Core.ImageSize.Size16x16)).BitmapImage; } }


        /// <summary>
        /// Zoom pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Zoom32X32Key { get { return (new ImageDescription("Zoom", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Zoom16X16Key { get { return (new ImageDescription("Zoom", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Zoom32X32BitmapImage { get { return (new ImageDescription("Zoom", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Zoom16X16BitmapImage { get { return (new ImageDescription("Zoom", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Stop pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Stop32X32Key { get { return (new ImageDescription("Stop", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Stop16X16Key { get { return (new ImageDescription("Stop", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Stop32X32BitmapImage { get { return (new ImageDescription("Stop", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Stop16X16BitmapImage { get { return (new ImageDescription("Stop", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// SearchUp pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey SearchUp32X32Key { get { return (new ImageDescription("SearchUp", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey SearchUp16X16Key { get { return (new ImageDescription("SearchUp", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage SearchUp32X32BitmapImage { get { return (new ImageDescription("SearchUp", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage SearchUp16X16BitmapImage { get { return (new ImageDescription("SearchUp", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// 32x32 key for SearchDown.
        /// </summary>
        public static ComponentResourceKey SearchDown32X32Key { get { return (new ImageDescription("SearchDown", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey SearchDown16X16Key { get { return (new ImageDescription("SearchDown", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage SearchDown32X32BitmapImage { get { return (new ImageDescription("SearchDown", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        /// <summary>
        /// This is the 16x16 SearchDown bitmap, declared as SearchDown6X16BitmapImage. Callers must
        /// use that exact property name.
        /// </summary>
        public static BitmapImage SearchDown6X16BitmapImage { get { return (new ImageDescription("SearchDown", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Lock pair. LockObject further down is a separate name.
        /// </summary>
        public static ComponentResourceKey Lock32X32Key { get { return (new ImageDescription("Lock", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Lock16X16Key { get { return (new ImageDescription("Lock", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Lock32X32BitmapImage { get { return (new ImageDescription("Lock", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Lock16X16BitmapImage { get { return (new ImageDescription("Lock", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Unlock pair, the companion name to Lock.
        /// </summary>
        public static ComponentResourceKey Unlock32X32Key { get { return (new ImageDescription("Unlock", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Unlock16X16Key { get { return (new ImageDescription("Unlock", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Unlock32X32BitmapImage { get { return (new ImageDescription("Unlock", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Unlock16X16BitmapImage { get { return (new ImageDescription("Unlock", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// EraseSort pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey EraseSort32X32Key { get { return (new ImageDescription("EraseSort", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey EraseSort16X16Key { get { return (new ImageDescription("EraseSort", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage EraseSort32X32BitmapImage { get { return (new ImageDescription("EraseSort", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage EraseSort16X16BitmapImage { get { return (new ImageDescription("EraseSort", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Clear pair. It is distinct from ClearSelected in the ActionInWindow set.
        /// </summary>
        public static ComponentResourceKey Clear32X32Key { get { return (new ImageDescription("Clear", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Clear16X16Key { get { return (new ImageDescription("Clear", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Clear32X32BitmapImage { get { return (new ImageDescription("Clear", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Clear16X16BitmapImage { get { return (new ImageDescription("Clear", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// CommentAdd pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey CommentAdd32X32Key { get { return (new ImageDescription("CommentAdd", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey CommentAdd16X16Key { get { return (new ImageDescription("CommentAdd", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CommentAdd32X32BitmapImage { get { return (new ImageDescription("CommentAdd", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CommentAdd16X16BitmapImage { get { return (new ImageDescription("CommentAdd", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// CommentDel pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey CommentDel32X32Key { get { return (new ImageDescription("CommentDel", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey CommentDel16X16Key { get { return (new ImageDescription("CommentDel", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CommentDel32X32BitmapImage { get { return (new ImageDescription("CommentDel", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CommentDel16X16BitmapImage { get { return (new ImageDescription("CommentDel", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// GroupByOk pair. GroupByCancel below is its companion name.
        /// </summary>
        public static ComponentResourceKey GroupByOk32X32Key { get { return (new ImageDescription("GroupByOk", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey GroupByOk16X16Key { get { return (new ImageDescription("GroupByOk", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage GroupByOk32X32BitmapImage { get { return (new ImageDescription("GroupByOk", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage GroupByOk16X16BitmapImage { get { return (new ImageDescription("GroupByOk", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// GroupByCancel pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey GroupByCancel32X32Key { get { return (new ImageDescription("GroupByCancel", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey GroupByCancel16X16Key { get { return (new ImageDescription("GroupByCancel", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage GroupByCancel32X32BitmapImage { get { return (new ImageDescription("GroupByCancel", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage GroupByCancel16X16BitmapImage { get { return (new ImageDescription("GroupByCancel", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Expand pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Expand32X32Key { get { return (new ImageDescription("Expand", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Expand16X16Key { get { return (new ImageDescription("Expand", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Expand32X32BitmapImage { get { return (new ImageDescription("Expand", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Expand16X16BitmapImage { get { return (new ImageDescription("Expand", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// LockObject pair, separate from Lock.
        /// </summary>
        public static ComponentResourceKey LockObject32X32Key { get { return (new ImageDescription("LockObject", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey LockObject16X16Key { get { return (new ImageDescription("LockObject", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage LockObject32X32BitmapImage { get { return (new ImageDescription("LockObject", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage LockObject16X16BitmapImage { get { return (new ImageDescription("LockObject", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// UnlockObject pair, separate from Unlock.
        /// </summary>
        public static ComponentResourceKey UnlockObject32X32Key { get { return (new ImageDescription("UnlockObject", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey UnlockObject16X16Key { get { return (new ImageDescription("UnlockObject", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage UnlockObject32X32BitmapImage { get { return (new ImageDescription("UnlockObject", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage UnlockObject16X16BitmapImage { get { return (new ImageDescription("UnlockObject", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// ValidValues pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey ValidValues32X32Key { get { return (new ImageDescription("ValidValues", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey ValidValues16X16Key { get { return (new ImageDescription("ValidValues", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage ValidValues32X32BitmapImage { get { return (new ImageDescription("ValidValues", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage ValidValues16X16BitmapImage { get { return (new ImageDescription("ValidValues", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// CommonProperty pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey CommonProperty32X32Key { get { return (new ImageDescription("CommonProperty", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey CommonProperty16X16Key { get { return (new ImageDescription("CommonProperty", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CommonProperty32X32BitmapImage { get { return (new ImageDescription("CommonProperty", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CommonProperty16X16BitmapImage { get { return (new ImageDescription("CommonProperty", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// CompareReport pair. CompareReportEdit and Compare are separate names.
        /// </summary>
        public static ComponentResourceKey CompareReport32X32Key { get { return (new ImageDescription("CompareReport", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey CompareReport16X16Key { get { return (new ImageDescription("CompareReport", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CompareReport32X32BitmapImage { get { return (new ImageDescription("CompareReport", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CompareReport16X16BitmapImage { get { return (new ImageDescription("CompareReport", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// CompareReportEdit pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey CompareReportEdit32X32Key { get { return (new ImageDescription("CompareReportEdit", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey CompareReportEdit16X16Key { get { return (new ImageDescription("CompareReportEdit", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CompareReportEdit32X32BitmapImage { get { return (new ImageDescription("CompareReportEdit", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CompareReportEdit16X16BitmapImage { get { return (new ImageDescription("CompareReportEdit", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Compare pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Compare32X32Key { get { return (new ImageDescription("Compare", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Compare16X16Key { get { return (new ImageDescription("Compare", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Compare32X32BitmapImage { get { return (new ImageDescription("Compare", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Compare16X16BitmapImage { get { return (new ImageDescription("Compare", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// FontSize pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey FontSize32X32Key { get { return (new ImageDescription("FontSize", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey FontSize16X16Key { get { return (new ImageDescription("FontSize", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage FontSize32X32BitmapImage { get { return (new ImageDescription("FontSize", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage FontSize16X16BitmapImage { get { return (new ImageDescription("FontSize", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// CSVSelect pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey CSVSelect32X32Key { get { return (new ImageDescription("CSVSelect", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey CSVSelect16X16Key { get { return (new ImageDescription("CSVSelect", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage CSVSelect32X32BitmapImage { get { return (new ImageDescription("CSVSelect", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage CSVSelect16X16BitmapImage { get { return (new ImageDescription("CSVSelect", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// GenerateXAML pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey GenerateXAML32X32Key { get { return (new ImageDescription("GenerateXAML", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey GenerateXAML16X16Key { get { return (new ImageDescription("GenerateXAML", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage GenerateXAML32X32BitmapImage { get { return (new ImageDescription("GenerateXAML", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage GenerateXAML16X16BitmapImage { get { return (new ImageDescription("GenerateXAML", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// This pair goes through ImageDescription, like the pairs around it.
        /// </summary>
        public static ComponentResourceKey VisualStudio32X32Key { get { return (new ImageDescription("VisualStudio", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey VisualStudio16X16Key { get { return (new ImageDescription("VisualStudio", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage VisualStudio32X32BitmapImage { get { return (new ImageDescription("VisualStudio", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage VisualStudio16X16BitmapImage { get { return (new ImageDescription("VisualStudio", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// ReportWizard pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey ReportWizard32X32Key { get { return (new ImageDescription("ReportWizard", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey ReportWizard16X16Key { get { return (new ImageDescription("ReportWizard", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage ReportWizard32X32BitmapImage { get { return (new ImageDescription("ReportWizard", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage ReportWizard16X16BitmapImage { get { return (new ImageDescription("ReportWizard", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// UserSetting pair. SettingAll further down is a separate name.
        /// </summary>
        public static ComponentResourceKey UserSetting32X32Key { get { return (new ImageDescription("UserSetting", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey UserSetting16X16Key { get { return (new ImageDescription("UserSetting", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage UserSetting32X32BitmapImage { get { return (new ImageDescription("UserSetting", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage UserSetting16X16BitmapImage { get { return (new ImageDescription("UserSetting", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// WebCam pair. Camera below passes a different literal.
        /// </summary>
        public static ComponentResourceKey WebCam32X32Key { get { return (new ImageDescription("WebCam", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey WebCam16X16Key { get { return (new ImageDescription("WebCam", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage WebCam32X32BitmapImage { get { return (new ImageDescription("WebCam", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage WebCam16X16BitmapImage { get { return (new ImageDescription("WebCam", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Camera pair, built through ImageDescription.
        /// </summary>
        public static ComponentResourceKey Camera32X32Key { get { return (new ImageDescription("Camera", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Camera16X16Key { get { return (new ImageDescription("Camera", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Camera32X32BitmapImage { get { return (new ImageDescription("Camera", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Camera16X16BitmapImage { get { return (new ImageDescription("Camera", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// LinkBuilding is forwarded by ObjectAction.BitmalImages in both sizes and by
        /// ObjectAction.ResourceKeys.X32, but not by the ObjectAction sequences.
        /// </summary>
        public static ComponentResourceKey LinkBuilding32X32Key { get { return (new ImageDescription("LinkBuilding", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey LinkBuilding16X16Key { get { return (new ImageDescription("LinkBuilding", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage LinkBuilding32X32BitmapImage { get { return (new ImageDescription("LinkBuilding", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage LinkBuilding16X16BitmapImage { get { return (new ImageDescription("LinkBuilding", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Key pair, whose properties are named Key32X32Key and Key16X16Key. It is forwarded by the
        /// nested ObjectAction classes under the short name Key.
        /// </summary>
        public static ComponentResourceKey Key32X32Key { get { return (new ImageDescription("Key", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey Key16X16Key { get { return (new ImageDescription("Key", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage Key32X32BitmapImage { get { return (new ImageDescription("Key", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage Key16X16BitmapImage { get { return (new ImageDescription("Key", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// SettingAll pair, the last named pair before the grouped accessors.
        /// </summary>
        public static ComponentResourceKey SettingAll32X32Key { get { return (new ImageDescription("SettingAll", View.Core.ImageSize.Size32x32)).ResourceKey; } }

        public static ComponentResourceKey SettingAll16X16Key { get { return (new ImageDescription("SettingAll", View.Core.ImageSize.Size16x16)).ResourceKey; } }

        public static BitmapImage SettingAll32X32BitmapImage { get { return (new ImageDescription("SettingAll", View.Core.ImageSize.Size32x32)).BitmapImage; } }

        public static BitmapImage SettingAll16X16BitmapImage { get { return (new ImageDescription("SettingAll", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Regroups the object-action icons under short names, split first by kind (bitmap or key)
        /// and then by size. Every member forwards to the matching top-level property, so each read
        /// still builds new objects there.
        /// </summary>
        public static class ObjectAction
        {
            /// <summary>
            /// Bitmap half of ObjectAction. The class name is used as declared, so references must
            /// spell it BitmalImages.
            /// </summary>
            public static class BitmalImages
            {
                /// <summary>
                /// Forwards to the 32x32 bitmaps. For example, ObjectAction.BitmalImages.X32.Plus
                /// reads Plus32X32BitmapImage.
                /// </summary>
                public static class X32
                {
                    public static BitmapImage Plus
                    {
                        get
                        {
                            // Plain forwarding. Any change to how Plus32X32BitmapImage builds its
                            // image applies here as well.
                            return Images.Plus32X32BitmapImage;
                        }
                    }

                    public static BitmapImage Edit
                    {
                        get
                        {
                            return Images.Edit32X32BitmapImage;
                        }
                    }

                    /// <summary>
                    /// Inside X32 and X16 a property named View exists. Code added in these nested
                    /// classes that wrote View.Core.ImageSize would resolve View to this property
                    /// instead of the namespace.
                    /// </summary>
                    public static BitmapImage View
                    {
                        get
                        {
                            return Images.View32X32BitmapImage;
                        }
                    }

                    public static BitmapImage Delete
                    {
                        get
                        {
                            return Images.Delete32X32BitmapImage;
                        }
                    }

                    public static BitmapImage Choose
                    {
                        get
                        {
                            return Images.Choose32X32BitmapImage;
                        }
                    }

                    public static BitmapImage PlusAll
                    {
                        get
                        {
                            return Images.PlusAll32X32BitmapImage;
                        }
                    }

                    public static BitmapImage LinkBuilding
                    {
                        get
                        {
                            return Images.LinkBuilding32X32BitmapImage;
                        }
                    }
                    /// <summary>
                    /// Key forwards to Key32X32BitmapImage. Inside this class the simple name Key
                    /// means this property.
                    /// </summary>
                    public static BitmapImage Key
                    {
                        get
                        {
                            return Images.Key32X32BitmapImage;
                        }
                    }
                }

                /// <summary>
                /// Same eight short names as X32, each forwarding to the 16x16 bitmap of the same
                /// icon.
                /// </summary>
                public static class X16
                {
                    public static BitmapImage Plus
                    {
                        get
                        {
                            return Images.Plus16X16BitmapImage;
                        }
                    }

                    public static BitmapImage Edit
                    {
                        get
                        {
                            return Images.Edit16X16BitmapImage;
                        }
                    }

                    public static BitmapImage View
                    {
                        get
                        {
                            return Images.View16X16BitmapImage;
                        }
                    }

                    public static BitmapImage Delete
                    {
                        get
                        {
                            return Images.Delete16X16BitmapImage;
                        }
                    }

                    public static BitmapImage Choose
                    {
                        get
                        {
                            // Choose is reachable here but is not yielded by
                            // ObjectAction16x16BitmapImages.
                            return Images.Choose16X16BitmapImage;
                        }
                    }

                    public static BitmapImage PlusAll
                    {
                        get
                        {
                            return Images.PlusAll16X16BitmapImage;
                        }
                    } 
                    
                    public static BitmapImage LinkBuilding
                    {
                        get
                        {
                            return Images.LinkBuilding16X16BitmapImage;
                        }
                    }

                    public static BitmapImage Key
                    {
                        get
                        {
                            return Images.Key16X16BitmapImage;
                        }
                    }
                }
            }
            /// <summary>
            /// Key half of ObjectAction. Each member returns the top-level ComponentResourceKey
            /// getter's result for the icon it names.
            /// </summary>
            public static class ResourceKeys
            {
                /// <summary>
                /// 32x32 keys for Plus, Edit, View, Delete, Choose, PlusAll, LinkBuilding and Key.
                /// </summary>
                public static class X32
                {
                    public static ComponentResourceKey Plus
                    {
                        get
                        {
                            return Images.Plus32X32Key;
                        }
                    }

                    public static ComponentResourceKey Edit
                    {
                        get
                        {
                            return Images.Edit32X32Key;
                        }
                    }

                    public static ComponentResourceKey View
                    {
                        get
                        {
                            return Images.View32X32Key;
                        }
                    }

                    public static ComponentResourceKey Delete
                    {
                        get
                        {
                            return Images.Delete32X32Key;
                        }
                    }

                    public static ComponentResourceKey Choose
                    {
                        get
                        {
                            return Images.Choose32X32Key;
                        }
                    }

                    public static ComponentResourceKey PlusAll
                    {
                        get
                        {
                            return Images.PlusAll32X32Key;
                        }
                    }

                    public static ComponentResourceKey LinkBuilding
                    {
                        get
                        {
                            return Images.LinkBuilding32X32Key;
                        }
                    }

                    public static ComponentResourceKey Key
                    {
                        get
                        {
                            return Images.Key32X32Key;
                        }
                    }
                }

                /// <summary>
                /// 16x16 keys. This class has no LinkBuilding member, so 16x16 LinkBuilding keys
                /// come from Images.LinkBuilding16X16Key directly.
                /// </summary>
                public static class X16
                {
                    public static ComponentResourceKey Plus
                    {
                        get
                        {
                            return Images.Plus16X16Key;
                        }
                    }

                    public static ComponentResourceKey Edit
                    {
                        get
                        {
                            return Images.Edit16X16Key;
                        }
                    }

                    public static ComponentResourceKey View
                    {
                        get
                        {
                            return Images.View16X16Key;
                        }
                    }

                    public static ComponentResourceKey Delete
                    {
                        get
                        {
                            return Images.Delete16X16Key;
                        }
                    }

                    public static ComponentResourceKey Choose
                    {
                        get
                        {
                            return Images.Choose16X16Key;
                        }
                    }

                    public static ComponentResourceKey PlusAll
                    {
                        get
                        {
                            return Images.PlusAll16X16Key;
                        }
                    }

                    public static ComponentResourceKey Key
                    {
                        get
                        {
                            return Images.Key16X16Key;
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Iterator: nothing is built until the sequence is enumerated, and each enumeration
        /// re-reads the five key properties, producing new key objects each time. The order is
        /// Plus, Edit, View, Delete, PlusAll.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ObjectAction32x32BitmapImageKeys
        {
            get
            {
                yield return Images.Plus32X32Key;
                yield return Images.Edit32X32Key;
                yield return Images.View32X32Key;
                yield return Images.Delete32X32Key;
                yield return Images.PlusAll32X32Key;
            }
        }

        /// <summary>
        /// Same five icons in the same order at 16x16, so index i here corresponds to index i of
        /// the 32x32 sequence.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ObjectAction16x16BitmapImageKeys
        {
            get
            {
                yield return Images.Plus16X16Key;
                yield return Images.Edit16X16Key;
                yield return Images.View16X16Key;
                yield return Images.Delete16X16Key;
                yield return Images.PlusAll16X16Key;
            }
        }

        /// <summary>
        /// Three state keys: Ok, Failed, Block. The Failed key comes from ImageDescription, even
        /// though the matching bitmap sequence takes Failed from RImageFactory.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ObjectState32x32BitmapImageKeys
        {
            get
            {
                yield return Images.Ok32X32Key;
                yield return Images.Failed32X32Key;
                yield return Images.Block32X32Key;
            }
        }

        /// <summary>
        /// 16x16 state keys in the same order as the 32x32 sequence.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ObjectState16x16BitmapImageKeys
        {
            get
            {
                yield return Images.Ok16X16Key;
                yield return Images.Failed16X16Key;
                yield return Images.Block16X16Key;
            }
        }

        /// <summary>
        /// The property name is used as declared, ActionEndSate, while its 16x16 counterpart is
        /// spelled ActionEndState. Order: Ok, Warning, Failed, Information.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionEndSate32x32BitmapImageKeys
        {
            get
            {
                yield return Images.Ok32X32Key;
                yield return Images.Warning32X32Key;
                yield return Images.Failed32X32Key;
                yield return Images.Information32X32Key;
            }
        }

        /// <summary>
        /// 16x16 end-state keys in the same order as the 32x32 sequence.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionEndState16x16BitmapImageKeys
        {
            get
            {
                yield return Images.Ok16X16Key;
                yield return Images.Warning16X16Key;
                yield return Images.Failed16X16Key;
                yield return Images.Information16X16Key;
            }
        }

        /// <summary>
        /// Sixteen yields, with SortUp before SortDown and Invisible before Visible. A Copy key is
        /// yielded both first and seventh, so consumers that index by position see that layout.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionInWindow32x32BitmapImageKeys
        {
            get
            {
                yield return Images.Copy32X32Key;
                yield return Images.Cut32X32Key;
                yield return Images.Paste32X32Key;
                yield return Images.Refresh32X32Key;
                yield return Images.Save32X32Key;
                yield return Images.Search32X32Key;
                yield return Images.Copy32X32Key;
                yield return Images.SearchObject32X32Key;
                yield return Images.Filter32X32Key;
                yield return Images.SortUp32X32Key;
                yield return Images.SortDown32X32Key;
                yield return Images.Invisible32X32Key;
                yield return Images.Visible32X32Key;
                yield return Images.InvertSelected32X32Key;
                yield return Images.ClearSelected32X32Key;
                yield return Images.SelectAll32X32Key;
            }
        }

        /// <summary>
        /// 16x16 counterpart, same sixteen positions as the 32x32 sequence.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionInWindow16x16BitmapImageKeys
        {
            get
            {
                yield return Images.Copy16X16Key;
                yield return Images.Cut16X16Key;
                yield return Images.Paste16X16Key;
                yield return Images.Refresh16X16Key;
                yield return Images.Save16X16Key;
                yield return Images.Search16X16Key;
                yield return Images.Copy16X16Key;
                yield return Images.SearchObject16X16Key;
                yield return Images.Filter16X16Key;
                yield return Images.SortUp16X16Key;
                yield return Images.SortDown16X16Key;
                yield return Images.Invisible16X16Key;
                yield return Images.Visible16X16Key;
                yield return Images.InvertSelected16X16Key;
                yield return Images.ClearSelected16X16Key;
                yield return Images.SelectAll16X16Key;
            }
        }

        /// <summary>
        /// Directional keys in the order Left, Right, Up, Down.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionPos32x32BitmapImageKeys
        {
            get
            {
                yield return Images.Left32X32Key;
                yield return Images.Right32X32Key;
                yield return Images.Up32X32Key;
                yield return Images.Down32X32Key;
            }
        }

        /// <summary>
        /// 16x16 directional keys in the same order.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionPos16x16BitmapImageKeys
        {
            get
            {
                yield return Images.Left16X16Key;
                yield return Images.Right16X16Key;
                yield return Images.Up16X16Key;
                yield return Images.Down16X16Key;
            }
        }

        /// <summary>
        /// Common actions in the order Help, Tools, Run, Monitor, Exit.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionCommon32x32BitmapImageKeys
        {
            get
            {
                yield return Images.Help32X32Key;
                yield return Images.Tools32X32Key;
                yield return Images.Run32X32Key;
                yield return Images.Monitor32X32Key;
                yield return Images.Exit32X32Key;
            }
        }

        /// <summary>
        /// 16x16 common-action keys in the same order.
        /// </summary>
        public static IEnumerable<ComponentResourceKey> ActionCommon16x16BitmapImageKeys
        {
            get
            {
                yield return Images.Help16X16Key;
                yield return Images.Tools16X16Key;
                yield return Images.Run16X16Key;
                yield return Images.Monitor16X16Key;
                yield return Images.Exit16X16Key;
            }
        }




        /// <summary>
        /// Scanner exists only as a 16x16 bitmap. No key and no 32x32 property are declared for it.
        /// </summary>
        public static BitmapImage Scanner16X16BitmapImage { get { return (new ImageDescription("Scanner", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Passes the name "Rotate90" with Size16x16. The property name joins the image name and
        /// the size, which is why the digits run together.
        /// </summary>
        public static BitmapImage Rotate9016X16BitmapImage { get { return (new ImageDescription("Rotate90", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Passes "Rotate270" at 16x16 and, like Rotate90, has no key property.
        /// </summary>
        public static BitmapImage Rotate27016X16BitmapImage { get { return (new ImageDescription("Rotate270", View.Core.ImageSize.Size16x16)).BitmapImage; } }




        /// <summary>
        /// Bitmap sequence parallel to ObjectAction32x32BitmapImageKeys, with the same five icons
        /// in the same order. Because it is an iterator, each enumeration calls the getters again
        /// and receives new BitmapImage objects.
        /// </summary>
        public static IEnumerable<BitmapImage> ObjectAction32x32BitmapImages
        {
            get
            {
                yield return Images.Plus32X32BitmapImage;
                yield return Images.Edit32X32BitmapImage;
                yield return Images.View32X32BitmapImage;
                yield return Images.Delete32X32BitmapImage;
                yield return Images.PlusAll32X32BitmapImage;
            }
        }

        /// <summary>
        /// 16x16 object-action bitmaps, position-aligned with the 32x32 sequence.
        /// </summary>
        public static IEnumerable<BitmapImage> ObjectAction16x16BitmapImages
        {
            get
            {
                yield return Images.Plus16X16BitmapImage;
                yield return Images.Edit16X16BitmapImage;
                yield return Images.View16X16BitmapImage;
                yield return Images.Delete16X16BitmapImage;
                yield return Images.PlusAll16X16BitmapImage;
            }
        }

        /// <summary>
        /// The Ok and Block items come from ImageDescription, while the Failed item comes from
        /// RImageFactory under "Error". One enumeration therefore draws from both sources.
        /// </summary>
        public static IEnumerable<BitmapImage> ObjectState32x32BitmapImages
        {
            get
            {
                yield return Images.Ok32X32BitmapImage;
                yield return Images.Failed32X32BitmapImage;
                yield return Images.Block32X32BitmapImage;
            }
        }

        /// <summary>
        /// 16x16 state bitmaps. Failed again comes from the factory's "Error" image.
        /// </summary>
        public static IEnumerable<BitmapImage> ObjectState16x16BitmapImages
        {
            get
            {
                yield return Images.Ok16X16BitmapImage;
                yield return Images.Failed16X16BitmapImage;
                yield return Images.Block16X16BitmapImage;
            }
        }

        /// <summary>
        /// Spelled ActionEndState, unlike the 32x32 key sequence. The Failed item is a factory
        /// image; Ok, Warning and Information are ImageDescription images.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionEndState32x32BitmapImages
        {
            get
            {
                yield return Images.Ok32X32BitmapImage;
                yield return Images.Warning32X32BitmapImage;
                yield return Images.Failed32X32BitmapImage;
                yield return Images.Information32X32BitmapImage;
            }
        }

        /// <summary>
        /// 16x16 end-state bitmaps in the same order as the 32x32 sequence.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionEndState16x16BitmapImages
        {
            get
            {
                yield return Images.Ok16X16BitmapImage;
                yield return Images.Warning16X16BitmapImage;
                yield return Images.Failed16X16BitmapImage;
                yield return Images.Information16X16BitmapImage;
            }
        }

        /// <summary>
        /// Sixteen bitmaps in the same order as ActionInWindow32x32BitmapImageKeys. Both Copy items
        /// come from RImageFactory; all the others come from ImageDescription.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionInWindow32x32BitmapImages
        {
            get
            {
                yield return Images.Copy32X32BitmapImage;
                yield return Images.Cut32X32BitmapImage;
                yield return Images.Paste32X32BitmapImage;
                yield return Images.Refresh32X32BitmapImage;
                yield return Images.Save32X32BitmapImage;
                yield return Images.Search32X32BitmapImage;
                yield return Images.Copy32X32BitmapImage;
                yield return Images.SearchObject32X32BitmapImage;
                yield return Images.Filter32X32BitmapImage;
                yield return Images.SortUp32X32BitmapImage;
                yield return Images.SortDown32X32BitmapImage;
                yield return Images.Invisible32X32BitmapImage;
                yield return Images.Visible32X32BitmapImage;
                yield return Images.InvertSelected32X32BitmapImage;
                yield return Images.ClearSelected32X32BitmapImage;
                yield return Images.SelectAll32X32BitmapImage;
            }
        }

        /// <summary>
        /// 16x16 counterpart with the same sixteen positions, Copy again from the factory.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionInWindow16x16BitmapImages
        {
            get
            {
                yield return Images.Copy16X16BitmapImage;
                yield return Images.Cut16X16BitmapImage;
                yield return Images.Paste16X16BitmapImage;
                yield return Images.Refresh16X16BitmapImage;
                yield return Images.Save16X16BitmapImage;
                yield return Images.Search16X16BitmapImage;
                yield return Images.Copy16X16BitmapImage;
                yield return Images.SearchObject16X16BitmapImage;
                yield return Images.Filter16X16BitmapImage;
                yield return Images.SortUp16X16BitmapImage;
                yield return Images.SortDown16X16BitmapImage;
                yield return Images.Invisible16X16BitmapImage;
                yield return Images.Visible16X16BitmapImage;
                yield return Images.InvertSelected16X16BitmapImage;
                yield return Images.ClearSelected16X16BitmapImage;
                yield return Images.SelectAll16X16BitmapImage;
            }
        }

        /// <summary>
        /// Directional bitmaps in the order Left, Right, Up, Down, aligned with
        /// ActionPos32x32BitmapImageKeys.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionPos32x32BitmapImages
        {
            get
            {
                yield return Images.Left32X32BitmapImage;
                yield return Images.Right32X32BitmapImage;
                yield return Images.Up32X32BitmapImage;
                yield return Images.Down32X32BitmapImage;
            }
        }

        /// <summary>
        /// 16x16 directional bitmaps in the same order.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionPos16x16BitmapImages
        {
            get
            {
                yield return Images.Left16X16BitmapImage;
                yield return Images.Right16X16BitmapImage;
                yield return Images.Up16X16BitmapImage;
                yield return Images.Down16X16BitmapImage;
            }
        }

        /// <summary>
        /// Common-action bitmaps in the order Help, Tools, Run, Monitor, Exit.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionCommon32x32BitmapImages
        {
            get
            {
                yield return Images.Help32X32BitmapImage;
                yield return Images.Tools32X32BitmapImage;
                yield return Images.Run32X32BitmapImage;
                yield return Images.Monitor32X32BitmapImage;
                yield return Images.Exit32X32BitmapImage;
            }
        }

        /// <summary>
        /// 16x16 common-action bitmaps in the same order.
        /// </summary>
        public static IEnumerable<BitmapImage> ActionCommon16x16BitmapImages
        {
            get
            {
                yield return Images.Help16X16BitmapImage;
                yield return Images.Tools16X16BitmapImage;
                yield return Images.Run16X16BitmapImage;
                yield return Images.Monitor16X16BitmapImage;
                yield return Images.Exit16X16BitmapImage;
            }
        }



        /// <summary>
        /// Builds an ImageDescription from any name and returns its BitmapImage; the size defaults
        /// to 16x16. GetBitmapImageByName("Save") does exactly what Save16X16BitmapImage does. For
        /// "Copy", "Attention" or "Failed" it takes the ImageDescription path rather than the
        /// factory lookup used by those properties. No check is made here on the name: null or
        /// unknown names are passed straight to ImageDescription.
        /// </summary>
        public static BitmapImage GetBitmapImageByName(string name, View.Core.ImageSize size = View.Core.ImageSize.Size16x16)
        {
            return (new ImageDescription(name, size)).BitmapImage;
        }

        /// <summary>
        /// Returns ImageDescription's key for the name, at 16x16 unless a size is given.
        /// GetResourceKeyByName("Failed", Size32x32) builds the same description as Failed32X32Key.
        /// For names whose properties build ComponentResourceKey directly with an id such as
        /// "SQL32x32", this method goes through ImageDescription instead, so the result matches the
        /// property only if ImageDescription yields the same type and id.
        /// </summary>
        public static ComponentResourceKey GetResourceKeyByName(string name, View.Core.ImageSize size = View.Core.ImageSize.Size16x16)
        {
            return (new ImageDescription(name, size)).ResourceKey;
        }

        /// <summary>
        /// Returns ImageDescription's ImageSource for the name, defaulting to 16x16. The base
        /// ImageSource type is what Image.Source and similar WPF properties accept, so callers need
        /// no cast.
        /// </summary>
        public static ImageSource GetImageSourceByName(string name, View.Core.ImageSize size = View.Core.ImageSize.Size16x16)
        {
            return (new ImageDescription(name, size)).ImageSource;
        }
    }
}
