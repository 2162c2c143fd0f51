// The app's calls into the Landscape page. Its text is injected after every load of index.html,
// so it only points the calls at the page's scene and can run again without harm.
window.misavoLandscape = {
  // meters: how far the scene has moved on; mode: 'run', 'ride' or 'none'; a marker every
  // unitMeters, labelled unitLabel ('km' or 'mi').
  update(meters, mode, unitMeters, unitLabel) {
    Object.assign(scene, { meters, mode, unitMeters, unitLabel });
  },

  // "frames,over20,over33" since the last call, as Usage.LandscapeMinute records them: the
  // frames drawn, and how many came more than 20 and 33 ms after the one before (a frame over
  // 33 ms counts in both). Counting then starts again.
  takeFrameStats() {
    const stats = `${scene.frames},${scene.over20},${scene.over33}`;
    scene.frames = scene.over20 = scene.over33 = 0;
    scene.since = performance.now();
    return stats;
  }
};
