using System;
using System.Drawing;

//
// Cache class to break an image to small pieces - and scale it
// efficiently.
//
namespace WallView
{
 /// <summary>
 /// Splits the scaled image into a grid of patches and, on a rescale, reuses patches whose offset
 /// and source already match so only changed ones are re-fetched.
 /// </summary>
 public class ImageCache
 {
  //
  // Number of Patches for a tile
  //
  const int patchPerTile=2;

  private ImagePatch[,] patch;     // The patch pool for the whole image

  private Rectangle tileBounds;    // bounds that represent the tile, in window coordinates
  private Rectangle scaledBounds;  // bounds that represent the image on screen

  private Size patchSize;
  
  private ImageSource imageSource;
  
  private EyeMode   eye;
  
  //
  // The tile's bounds on the virtual display, split patchPerTile ways on each axis.
  //
  public ImageCache(ImageSource src, Rectangle tb, EyeMode e)
  {
   imageSource = src;
   tileBounds  = tb;
   eye         = e;
   patchSize   = new Size((tb.Width+patchPerTile-1)/patchPerTile,
                          (tb.Height+patchPerTile-1)/patchPerTile);

   patch = NewPatches();
   for (int i = 0; i < patch.GetLength(0) ; i++)
       for (int j = 0; j < patch.GetLength(1) ; j++)
           patch[i,j] = new ImagePatch(imageSource, patchSize);
  }

  public Rectangle ScaledBounds
  {
   get
      {
       return scaledBounds;
      }
   set
      {
       if (scaledBounds != value)
          {
           scaledBounds = value;
           AdjustPatches();
          }
      }
  }

  public void RefreshPatches(Rectangle sb)
  {
   scaledBounds = sb;
  
   Point patchOrigin = CalcPatchOrigin ();

   for (int i = 0; i < patch.GetLength(0) ; i++)
       {
        for (int j = 0; j < patch.GetLength(1) ; j++)
            {
             Point  patchOffset  = CalcPatchOffset ( patchOrigin, i, j);
             RectangleF sourceBounds =  CalcPatchSource(patchOffset);
                                
             patch[i,j].Offset       = patchOffset;
             patch[i,j].SourceBounds = sourceBounds;
             patch[i,j].FetchSource(imageSource,eye);
            }
       }
  }
  
  public void Draw(Graphics g)
  {
   Point l2wOffset = new Point(scaledBounds.X-tileBounds.X ,
                               scaledBounds.Y-tileBounds.Y);

   foreach ( ImagePatch p in patch)
     {
      p.Draw(g,l2wOffset);
     }
  }

 private ImagePatch[,] NewPatches()
 {
  // With patchPerTile 2 the grid is 4x4, giving twice as many patches per axis as fit a tile.
  int c =  patchPerTile * patchPerTile; 
  
  return new ImagePatch[c,c];
 }
 
 private static int RoundDown ( int x, int r)
 {
  // Floor rounds negative values toward minus infinity, e.g. RoundDown(-5, 4) is -8, not -4.
  return ( (int)Math.Floor((double)x/r) * r );
 }

 //
 // Calculate Patch Origin
 //
 private  Point CalcPatchOrigin()
 {
    //
    // patchOrigin is the origin of the tile[0][0] with respect to scaled bounds.  X coordinates increase rightwards.  Y coordinates increase downwards.
    //
  int oX = tileBounds.X-scaledBounds.X;
  int oY = tileBounds.Y-scaledBounds.Y;

  //
  // snap the origin to the patch grid, moving back one patch when it lies past the half
  // 
  int pX = RoundDown (oX,patchSize.Width);
  int pY = RoundDown (oY,patchSize.Height);
  
  // When the tile starts more than half a patch into a cell, the grid starts one patch earlier so
  // the patches cover the tile on that side.
  if ((oX-pX) > (patchSize.Width/2))
      pX -= patchSize.Width;
     
  if ((oY-pY) > (patchSize.Height/2))
      pY -= patchSize.Height;
  
   return new Point(pX,pY);
 }
 
 
 static private float MapCoord ( int x , int spanX, int spanY)
 {
  // Scales a screen coordinate into image space, e.g. x 100 on a 400-wide scaled image of a
  // 1600-wide source maps to 400.
  return (float)spanY * x / spanX;
 }
 
 // calculate the source rectangle in the image that a patch at this offset shows.
 private RectangleF CalcPatchSource ( Point patchOffset )
 {
   float l = MapCoord (patchOffset.X, scaledBounds.Width, imageSource.Width);
   float t = MapCoord (patchOffset.Y, scaledBounds.Height, imageSource.Height);

   float r = MapCoord (patchOffset.X+patchSize.Width, scaledBounds.Width, imageSource.Width);
   float b = MapCoord (patchOffset.Y+patchSize.Height, scaledBounds.Height, imageSource.Height );
   
   // Exact float equality on these bounds is what FetchMatchingPatch uses to recognize reusable
   // patches.
   return new RectangleF (l, t, r-l, b-t);
 }
 
 private Point CalcPatchOffset( Point patchOrigin,int i,int j)
 {
  return new Point((patchOrigin.X+(patchSize.Width*i)),
                   (patchOrigin.Y+(patchSize.Height*j)));
 }
 
 private ImagePatch FetchMatchingPatch(Point patchOffset, RectangleF sourceBounds)
 {
  for(int i=0; i<patch.GetLength(0);i++)
     for (int j = 0; j<patch.GetLength(1);j++)
         if ((patch[i,j].Offset==patchOffset) &&
             (patch[i,j].SourceBounds==sourceBounds))
             return patch[i,j];

  return null;
 }

 private ImagePatch FetchRemainingPatch()
 {   
  foreach ( ImagePatch p in patch)
      if (!p.PatchTaken)
         return p;
  
  return null;
 }
 
 private void AdjustPatches()
 {
  ImagePatch[,] newPatch = NewPatches();
  
  Point patchOrigin = CalcPatchOrigin();

  //
  // Mark All Patches as Waiting to be fetched
  //
  foreach (ImagePatch p in patch)
          p.PatchTaken = false;
  
  //
  // Find the patches already stretched ( aligned naturally )
  //
  for (int i = 0; i < newPatch.GetLength(0) ; i++)
       {
        for (int j = 0; j < newPatch.GetLength(1) ; j++)
            {
             Point  patchOffset  = CalcPatchOffset     (patchOrigin, i, j);
             RectangleF sourceBounds =  CalcPatchSource (patchOffset);
                                 
             // A patch reused at the same offset and source needs no re-fetch.
             newPatch[i,j] = FetchMatchingPatch(patchOffset, sourceBounds);
             
             if ( newPatch[i,j] != null)
                newPatch[i,j].PatchTaken = true;
            }
       }

  //
  // There's still some position vacant. Fill Em with what we got.
  //
  for (int i = 0; i < newPatch.GetLength(0) ; i++)
       {
        for (int j = 0; j < newPatch.GetLength(1) ; j++)
            {
             if (newPatch[i,j] == null)
                {
                 //
                 // Try to bring the other not-stretched patches instead of create new one
                 //
                 newPatch[i,j] = FetchRemainingPatch();
                 
                 
                 if (newPatch[i,j] == null)
                    newPatch[i,j] = new ImagePatch (imageSource,patchSize);
                 else
                    newPatch[i,j].PatchTaken = true;
                 
                 Point  patchOffset  = CalcPatchOffset     (patchOrigin, i, j);
                 RectangleF sourceBounds =  CalcPatchSource (patchOffset);

                 newPatch[i,j].Offset       = patchOffset;
                 newPatch[i,j].SourceBounds = sourceBounds;
                 // Recycled and new patches are re-fetched because their offset and source have
                 // changed.
                 newPatch[i,j].FetchSource(imageSource,eye);
                }
            }
       }
 
  //
  // Replace the patch pool to the newly scaled one.
  //
  patch = newPatch;
 }
 }
}
