// Stand-in for the game's native content library (not the original): packs and their downloads from the
// server stand-in folder, pictures, own photos and crops, saves and completions, texture loads (decoded
// with stb_image for their size, delivered from upjUpdate) and the share image.
#include "jv.h"
#include <algorithm>
#include <filesystem>

#define STB_IMAGE_IMPLEMENTATION
#define STB_IMAGE_WRITE_IMPLEMENTATION
#include <stb/stb_image.h>
#include <stb/stb_image_write.h>

namespace fs = std::filesystem;

namespace jv {

struct TexRequest { void* obj; std::string path; };
static std::deque<TexRequest> texQueue;
static std::map<int, std::pair<int, int>> textures;   // handle -> size
static int nextTexture = 1;
static std::vector<Piece> staging;                     // pieces between upjSaveBegin and upjSaveCommit

static bool isSystem(int pack) { return pack == SysTemporary || pack == SysStorage; }

static bool copyFile(const std::string& from, const std::string& to) {
    std::error_code ec;
    fs::create_directories(fs::path(to).parent_path(), ec);
    return fs::is_regular_file(from) && fs::copy_file(from, to, fs::copy_options::overwrite_existing, ec) && !ec;
}

static bool imageSize(const std::string& path, int& w, int& h) {
    int n;
    unsigned char* px = stbi_load(path.c_str(), &w, &h, &n, 0);
    if (!px) return false;
    stbi_image_free(px);
    return w > 0 && h > 0;
}

static std::string key(const std::string& rel) { return rel.empty() ? "" : fileKey(rel); }

static std::string packDir(int id) { return "packs/" + std::to_string(id); }

static bool readManifest(int id, json& m) {
    return readJson(S().server + "/" + packDir(id) + "/pack.json", m) && m.is_object();
}

static float packState(const Pack& k) {
    if (k.failed) return -1;
    if (k.total <= 0) return 0;
    return k.done >= k.total ? 1.0f : (float)k.done / (float)k.total;
}

static bool completedSome(const Picture& p, bool hundredPlus) {
    for (auto& c : S().completions)
        if (c.identity == p.identity && (!hundredPlus || c.size >= 5)) return true;   // size 5 = 10x12 = 120 pieces
    return false;
}

static void removePicture(int id) {
    State& s = S();
    auto it = s.pictures.find(id);
    if (it == s.pictures.end()) return;
    for (auto v = s.saves.begin(); v != s.saves.end();) v = v->second.pic == id ? s.saves.erase(v) : std::next(v);
    std::error_code ec;
    if (isSystem(it->second.pack)) {
        fs::remove(fileKey(it->second.file), ec);
        if (it->second.preview != it->second.file) fs::remove(fileKey(it->second.preview), ec);
    }
    s.pictures.erase(it);
}

// Copies the next picture of a downloading pack; false when the download failed.
static bool downloadStep(Pack& k) {
    json m;
    if (!readManifest(k.id, m) || k.done >= (int)m["pictures"].size()) return false;
    const json& p = m["pictures"][k.done];
    std::string image = p.value("image", ""), preview = p.value("preview", image);
    std::string dir = packDir(k.id);
    if (!copyFile(S().server + "/" + dir + "/" + image, fileKey(dir + "/" + image)) ||
        !copyFile(S().server + "/" + dir + "/" + preview, fileKey(dir + "/" + preview)))
        return false;
    Picture c;
    c.id = S().nextPicture++;
    c.pack = k.id;
    c.type = TypePack;
    c.file = dir + "/" + image;
    c.preview = dir + "/" + preview;
    c.identity = std::to_string(k.id) + "-" + fs::path(image).stem().string();
    S().pictures[c.id] = c;
    k.done++;
    return true;
}

// Adds a pack and copies its icon; the pictures follow, one per upjUpdate.
static Pack& startPack(int id) {
    Pack& k = S().packs[id] = Pack();
    k.id = id;
    json m;
    if (!readManifest(id, m) || !m["pictures"].is_array() || m["pictures"].empty()) {
        k.failed = true;
        log("pack " + std::to_string(id) + ": no pack.json on the server");
        return k;
    }
    k.name = m.value("name", "");
    k.total = (int)m["pictures"].size();
    std::string icon = m.value("icon", "");
    if (!copyFile(S().server + "/" + packDir(id) + "/" + icon, fileKey(packDir(id) + "/" + icon))) {
        k.failed = true;
        return k;
    }
    k.icon = packDir(id) + "/" + icon;
    k.active = true;
    return k;
}

// The packs the app comes with (<server>/builtin.json), installed whole on the first run.
void installBuiltinPacks() {
    json b;
    if (!readJson(S().server + "/builtin.json", b)) return;
    for (auto& v : b.value("packs", json::array())) {
        Pack& k = startPack(v.get<int>());
        while (k.active && k.done < k.total)
            if (!downloadStep(k)) k.failed = true;
            else if (k.done >= k.total) k.active = false;
        k.active = false;
    }
}

static void deletePack(int id) {
    State& s = S();
    std::vector<int> pics;
    for (auto& [pid, p] : s.pictures)
        if (p.pack == id) pics.push_back(pid);
    for (int pid : pics) removePicture(pid);
    s.packs.erase(id);
    std::error_code ec;
    fs::remove_all(fileKey(packDir(id)), ec);
}

void mediaUpdate() {
    bool changed = false;
    for (auto& [id, k] : S().packs) {
        if (!k.active) continue;
        changed = true;
        if (!downloadStep(k)) {
            k.failed = true;
            k.active = false;
            log("pack " + std::to_string(id) + ": download failed");
            packListChanged();
        } else if (k.done >= k.total) {
            k.active = false;
            k.isNew = true;
            packListChanged();
        }
    }
    if (changed) saveLibrary();
    for (size_t n = texQueue.size(); n > 0 && !texQueue.empty(); n--) {
        TexRequest r = texQueue.front();
        texQueue.pop_front();
        int w = 0, h = 0, handle = 0;
        if (imageSize(r.path, w, h)) {
            handle = nextTexture++;
            textures[handle] = {w, h};
        } else {
            w = h = 0;
        }
        if (CB().texture) CB().texture(r.obj, (void*)(intptr_t)handle, w, h);
    }
}

void mediaReset() {
    texQueue.clear();
    textures.clear();
    staging.clear();
}

static Save* findSave(int id) {
    auto it = S().saves.find(id);
    return it == S().saves.end() ? nullptr : &it->second;
}

static Picture* findPicture(int id) {
    auto it = S().pictures.find(id);
    return it == S().pictures.end() ? nullptr : &it->second;
}

// Pieces joined to others (group > 0) or put into the frame (flag 1) count as done.
static float saveCompleted(const Save& v) {
    if (v.pieces.empty()) return 0;
    int done = 0;
    for (auto& e : v.pieces)
        if (e.group > 0 || (e.flags & 1)) done++;
    return (float)done / (float)v.pieces.size();
}

} // namespace jv

using namespace jv;

typedef void (*SaveFn)(const char* keyname, const char* keynamePreview, int save, int picture, float completed,
                       int rotation, int shape, int size, int type);

// ---- textures ----
API void upjUrlTexture(void* obj, const char* url, float) { texQueue.push_back({obj, urlPath(url ? url : "")}); }
API void upjFileTexture(void* obj, const char* file, float) {
    std::string f = file ? file : "";
    texQueue.push_back({obj, f.empty() || f[0] == '/' ? f : fileKey(f)});
}
// Photos named by url only (the albums' stand-in serves files); a bare photo id cannot be fetched here.
API void upjFacebookPhotoTexture(void* obj, const char* photo, int isUrl, float) {
    texQueue.push_back({obj, isUrl && photo ? urlPath(photo) : ""});
}
API void upjCancelTexture(void* obj) {
    texQueue.erase(std::remove_if(texQueue.begin(), texQueue.end(), [&](const TexRequest& r) { return r.obj == obj; }),
                   texQueue.end());
}
API void upjUnloadTexture(void* texture) { textures.erase((int)(intptr_t)texture); }

// ---- packs ----
API void upjEnumeratePacks(void (*cb)(int, float, const char*, const char*, int, int)) {
    std::vector<Pack> packs;
    for (auto& [id, k] : S().packs)
        if (!isSystem(id)) packs.push_back(k);
    for (auto& k : packs) {
        bool completed = packState(k) == 1;
        for (auto& [pid, p] : S().pictures)
            if (p.pack == k.id && !completedSome(p, false)) completed = false;
        cb(k.id, packState(k), k.name.c_str(), key(k.icon).c_str(), completed, k.isNew);
    }
}

// Lists a pack's pictures (also the system packs -5 and -7); opening a pack clears its "new" mark.
API void upjEnumeratePackPictures(int pack, void (*cb)(int, int, const char*, int, int), int* points) {
    std::vector<Picture> pics;
    for (auto& [id, p] : S().pictures)
        if (p.pack == pack) pics.push_back(p);
    int completed = 0;
    for (auto& p : pics) {
        bool some = completedSome(p, false);
        completed += some;
        cb(p.id, p.type, key(p.preview).c_str(), some, completedSome(p, true));
    }
    if (points) *points = completed;
    auto it = S().packs.find(pack);
    if (it != S().packs.end() && it->second.isNew) { it->second.isNew = false; saveLibrary(); }
}

API void upjPackDownload(int id) {
    if (isSystem(id)) return;
    auto it = S().packs.find(id);
    if (it != S().packs.end() && it->second.failed) { deletePack(id); it = S().packs.end(); }
    if (it == S().packs.end()) startPack(id);
    else if (it->second.done < it->second.total) it->second.active = true;
    else return;
    saveLibrary();
    packListChanged();
}

API void upjPackStop(int id) {
    auto it = S().packs.find(id);
    if (it != S().packs.end()) { it->second.active = false; saveLibrary(); }
}

API int upjPackDelete(int id) {
    if (isSystem(id) || !S().packs.count(id)) return 0;
    deletePack(id);
    saveLibrary();
    packListChanged();
    return 1;
}

API int upjPacksCount() {
    int n = 0;
    for (auto& [id, k] : S().packs)
        if (!isSystem(id) && packState(k) == 1) n++;
    return n;
}

// ---- pictures ----
API const char* upjPictureKey(int id) {
    Picture* p = findPicture(id);
    return p ? dup(key(p->file)) : nullptr;
}
API const char* upjPictureIdentity(int id) {
    Picture* p = findPicture(id);
    return p ? dup(p->identity) : nullptr;
}

// Copies an image file (a local path, or a url/path on the server) in as a temporary picture (pack -5).
API int upjSyspackAddPicture(const char* path, int type) {
    std::string src = path ? path : "";
    if (src.empty()) return -1;
    if (!fs::is_regular_file(src)) src = urlPath(src);
    int w, h;
    if (!imageSize(src, w, h)) return -1;
    State& s = S();
    Picture c;
    c.id = s.nextPicture++;
    std::string ext = fs::path(src).extension().string();
    c.file = c.preview = "pictures/" + std::to_string(c.id) + (ext.empty() ? ".img" : ext);
    if (!copyFile(src, fileKey(c.file))) return -1;
    c.pack = SysTemporary;
    c.type = type;
    c.identity = fs::path(path).filename().string();
    s.pictures[c.id] = c;
    saveLibrary();
    return c.id;
}

API int upjSyspackIdByIdentity(const char* identity) {
    std::string id = identity ? identity : "", base = fs::path(id).filename().string();
    for (auto& [pid, p] : S().pictures)
        if (isSystem(p.pack) && !id.empty() && (p.identity == id || p.identity == base)) return pid;
    return -1;
}

API void upjSyspackDeletePicture(int id) {
    Picture* p = findPicture(id);
    if (p && isSystem(p->pack)) { removePicture(id); saveLibrary(); }
}
API void upjSyspackDeleteTemporaryPicture(int id) {
    Picture* p = findPicture(id);
    if (p && p->pack == SysTemporary) { removePicture(id); saveLibrary(); }
}
API void upjPictureUnTemporary(int id) {
    Picture* p = findPicture(id);
    if (p && p->pack == SysTemporary) { p->pack = SysStorage; saveLibrary(); }
}

// Turns the picture clockwise by quarterTurns, then cuts (x0, y0, w, h) out of it, y counted from the
// bottom row as textures are; the result is a new picture in the storage pack (-7).
API int upjCropPicture(int id, int x0, int y0, int w, int h, int quarterTurns) {
    Picture* src = findPicture(id);
    if (!src) return -1;
    int W, H, n;
    unsigned char* px = stbi_load(fileKey(src->file).c_str(), &W, &H, &n, 3);
    if (!px) return -1;
    std::vector<unsigned char> img(px, px + (size_t)W * H * 3);
    stbi_image_free(px);
    for (int t = ((quarterTurns % 4) + 4) % 4; t > 0; t--) {
        std::vector<unsigned char> r(img.size());
        for (int y = 0; y < W; y++)        // new image is H wide and W high
            for (int x = 0; x < H; x++)
                for (int c = 0; c < 3; c++) r[((size_t)y * H + x) * 3 + c] = img[((size_t)(H - 1 - x) * W + y) * 3 + c];
        img.swap(r);
        std::swap(W, H);
    }
    x0 = std::max(0, x0);
    y0 = std::max(0, y0);
    w = std::min(w, W - x0);
    h = std::min(h, H - y0);
    if (w <= 0 || h <= 0) return -1;
    int top = H - (y0 + h);
    std::vector<unsigned char> out((size_t)w * h * 3);
    for (int y = 0; y < h; y++)
        std::copy_n(&img[((size_t)(top + y) * W + x0) * 3], (size_t)w * 3, &out[(size_t)y * w * 3]);
    State& s = S();
    Picture c;
    c.id = s.nextPicture++;
    c.file = c.preview = "pictures/" + std::to_string(c.id) + ".jpg";
    c.identity = std::to_string(c.id) + ".jpg";
    c.pack = SysStorage;
    c.type = src->type;
    if (!stbi_write_jpg(fileKey(c.file).c_str(), w, h, 3, out.data(), 90)) return -1;
    s.pictures[c.id] = c;
    saveLibrary();
    return c.id;
}

// ---- saves and completions ----
API int upjSaveCreate(int picture, int rotation, int shape, int size) {
    State& s = S();
    Save v;
    v.id = s.nextSave++;
    v.pic = picture; v.rot = rotation; v.shape = shape; v.size = size; v.seq = ++s.seq;
    s.saves[v.id] = v;
    saveLibrary();
    return v.id;
}

API void upjSaveBegin() { staging.clear(); }
API void upjSaveAdd(int group, int xg, int yg, float x, float y, int rotation, int flags) {
    staging.push_back(Piece{group, xg, yg, x, y, rotation, flags});
}

API int upjSaveCommit(int id, float time, int cp, int cb) {
    Save* v = findSave(id);
    if (!v) return 0;
    v->pieces = staging;
    v->time = time; v->cp = cp; v->cb = cb; v->seq = ++S().seq;
    saveLibrary();
    return 1;
}

API int upjSaveCommitActive(int id, float time, int cp, int cb) {
    Save* v = findSave(id);
    if (!v) return 0;
    v->time = time; v->cp = cp; v->cb = cb; v->active = true; v->seq = ++S().seq;
    saveLibrary();
    return 1;
}

API void upjSaveLoad(int id, void (*cb)(int, int, int, double, double, int, int), float* time, int* cp, int* cbr) {
    Save* v = findSave(id);
    if (!v) return;
    std::vector<Piece> pieces = v->pieces;
    if (time) *time = (float)v->time;
    if (cp) *cp = v->cp;
    if (cbr) *cbr = v->cb;
    for (auto& e : pieces) cb(e.xg, e.yg, e.group, e.x, e.y, e.rot, e.flags);
}

API void upjSaveCompleted(int id, float time, int, int) {
    Save* v = findSave(id);
    if (!v) return;
    Picture* p = findPicture(v->pic);
    S().completions.push_back(Completion{p ? p->identity : "", v->pic, v->size, v->rot, time});
    S().inGameTime += time;
    saveLibrary();
}

// Deletes a save. preshare first writes the picture to <data>/pictures/share.jpg (returned);
// allowRemoveIfSystem also deletes the picture when it is in a system pack (a daily or own picture).
API const char* upjSaveDelete(int id, int preshare, int allowRemoveIfSystem) {
    Save* v = findSave(id);
    if (!v) return nullptr;
    int pic = v->pic;
    std::string shared;
    Picture* p = findPicture(pic);
    if (preshare && p) {
        int w, h, n;
        unsigned char* px = stbi_load(fileKey(p->file).c_str(), &w, &h, &n, 3);
        std::string out = fileKey("pictures/share.jpg");
        if (px && stbi_write_jpg(out.c_str(), w, h, 3, px, 90)) shared = out;
        if (px) stbi_image_free(px);
    }
    S().saves.erase(id);
    if (allowRemoveIfSystem && p && isSystem(p->pack)) removePicture(pic);
    saveLibrary();
    return shared.empty() ? nullptr : dup(shared);
}

API int upjSavePackId(int id) {
    Save* v = findSave(id);
    Picture* p = v ? findPicture(v->pic) : nullptr;
    return p ? p->pack : -1;
}

static void callSave(SaveFn cb, const Save& v) {
    Picture* p = findPicture(v.pic);
    std::string k = p ? key(p->file) : "", kp = p ? key(p->preview) : "";
    cb(k.c_str(), kp.c_str(), v.id, v.pic, saveCompleted(v), v.rot, v.shape, v.size, p ? p->type : TypePack);
}

static std::vector<Save> savesNewestFirst() {
    std::vector<Save> list;
    for (auto& [id, v] : S().saves) list.push_back(v);
    std::sort(list.begin(), list.end(), [](const Save& a, const Save& b) { return a.seq > b.seq; });
    return list;
}

API void upjEnumerateSaves(SaveFn cb) {
    for (auto& v : savesNewestFirst()) callSave(cb, v);
}
API void upjGetLastSave(SaveFn cb) {
    auto list = savesNewestFirst();
    if (!list.empty()) callSave(cb, list[0]);
}

API int upjCompletedCount() { return (int)S().completions.size(); }
API int upjCompletedCountOfSize(int size) {
    return (int)std::count_if(S().completions.begin(), S().completions.end(), [&](const Completion& c) { return c.size == size; });
}
API double upjInGameTime() { return S().inGameTime; }
